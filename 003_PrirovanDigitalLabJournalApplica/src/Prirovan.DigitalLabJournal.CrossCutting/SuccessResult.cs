/*
 * Wraps a payload of any type in one settable property, which starts at the type's default.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting;

public sealed class SuccessResult<T>
{
    public T Payload { get; set; } = default!;
}
