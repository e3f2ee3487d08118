/*
 * Lists the primitive value types that Convertor checks raw values against; it checks both date
 * kinds the same way.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Enums;

public enum PrimitiveDataType
{
    Boolean,
    Integer,
    String,
    Decimal,
    DateOnlyOffset,
    DateTimeOffset
}
