/*
 * Carries the newly generated recovery codes and the localized status message back to the caller.
 */
namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.GenerateRecoveryCodes;

public sealed class GenerateRecoveryCodesResponse
{
    public IEnumerable<string> RecoveryCodes { get; set; }
    public string StatusMessage { get; set; }
}
