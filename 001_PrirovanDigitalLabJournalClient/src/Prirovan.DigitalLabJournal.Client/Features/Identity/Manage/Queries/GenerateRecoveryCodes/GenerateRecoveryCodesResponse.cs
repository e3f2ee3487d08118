/*
 * Returns the generated recovery codes as an enumerable of strings, together with a status
 * message.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Queries.GenerateRecoveryCodes;

public sealed class GenerateRecoveryCodesResponse
{
    public IEnumerable<string> RecoveryCodes { get; set; }
    public string StatusMessage { get; set; }
}
