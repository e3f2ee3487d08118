/*
 * Gives an argument-out-of-range exception for an unsupported primitive data type, carrying the
 * parameter name, the enum value as the actual value, and a message naming that value.
 */
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.CrossCutting.Exceptions;

public sealed class PrimitiveDataTypeOutOfRangeException : ArgumentOutOfRangeException
{
    public PrimitiveDataTypeOutOfRangeException(string paramName, PrimitiveDataType primitiveDataType)
        : base(paramName, primitiveDataType, $"Primitive data type '{primitiveDataType}' is not supported.")
    {
    }
}
