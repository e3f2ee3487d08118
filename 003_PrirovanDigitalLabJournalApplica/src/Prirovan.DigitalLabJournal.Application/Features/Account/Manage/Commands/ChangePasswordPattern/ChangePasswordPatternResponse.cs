/*
 * A response record that carries only an optional success message.
 */
namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePasswordPattern;
public sealed record ChangePasswordPatternResponse
{
    public string? SuccessMessage { get; set; }
}
