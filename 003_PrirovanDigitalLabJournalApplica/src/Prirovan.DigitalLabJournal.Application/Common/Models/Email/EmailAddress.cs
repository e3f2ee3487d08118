/*
 * Wraps one recipient mail address, which defaults to empty.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Models.Email;

public sealed class EmailAddress
{
    public string Address { get; set; } = string.Empty;
}
