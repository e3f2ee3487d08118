/*
 * Turns stored data types into response records, including their expected value range, whose kind
 * is worked out by ExpectedValueRangeMapper while every bound is copied through unchanged.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.ExpectedValueRange;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.DataTypes;

public sealed class DataTypeMapper
{
    private readonly ExpectedValueRangeMapper _expectedValueRangeMapper;

    public DataTypeMapper(ExpectedValueRangeMapper expectedValueRangeMapper)
    {
        _expectedValueRangeMapper = expectedValueRangeMapper;
    }

    /// <summary>
    /// Id is read with the null-forgiving operator, so mapping a data type whose Id is null throws
    /// InvalidOperationException when Value is read.
    /// </summary>
    public DataTypeResponse Map(IDataTypeDbObject dataType) =>
        new()
        {
            Id = dataType.Id!.Value, Name = dataType.Name, Unit = dataType.Unit,
            DisplayFormat = dataType.DisplayFormat, TextAlign = dataType.TextAlign,
            PrimitiveDataType = dataType.PrimitiveDataType, IsSystemType = dataType.IsSystemType,
            ExpectedValue = Map(dataType.ExpectedValueRange)
        };

    /// <summary>
    /// A missing range maps to kind None with all bounds null, so every data type response carries
    /// a range object; otherwise all bounds and the pattern are copied and only the kind is
    /// computed from the stored object.
    /// </summary>
    public ExpectedValueRangeResponse Map(IExpectedValueRangeDbObject? expectedValueRange) =>
        expectedValueRange is null
            ? new ExpectedValueRangeResponse { ExpectedValueRangeType = ExpectedValueRangeType.None }
            : new ExpectedValueRangeResponse
            {
                ExpectedValueRangeType = _expectedValueRangeMapper.GetExpectedValueRangeType(expectedValueRange),
                DecimalValue = expectedValueRange.DecimalValue, LowerTolerance = expectedValueRange.LowerTolerance,
                UpperTolerance = expectedValueRange.UpperTolerance, MinValue = expectedValueRange.MinValue,
                MaxValue = expectedValueRange.MaxValue, Regex = expectedValueRange.Regex
            };
}
