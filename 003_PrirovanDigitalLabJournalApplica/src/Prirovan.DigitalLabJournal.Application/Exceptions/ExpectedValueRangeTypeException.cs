/*
 * Exception for an out-of-range value. For example, paramName "Type" and value 5 give "The value
 * '5' for the parameter 'Type' is outside the valid range." followed by the optional extra text.
 */
using Prirovan.DigitalLabJournal.CrossCutting.Exceptions;

namespace Prirovan.DigitalLabJournal.Application.Exceptions;

public sealed class ExpectedValueRangeTypeException : DrasalixException
{
    public ExpectedValueRangeTypeException(string paramName, object actualValue, string? message) :
        base($"The value '{actualValue}' for the parameter '{paramName}' is outside the valid range. {message}")
    {
    }
}
