/*
 * Reports whether two-factor authentication is enabled, with a status message to show.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Queries.CheckUser2FaState;

public sealed class CheckUser2FaStateResponse
{
    public bool IsTwoFactorEnabled { get; set; }
    public string StatusMessage { get; set; }
}
