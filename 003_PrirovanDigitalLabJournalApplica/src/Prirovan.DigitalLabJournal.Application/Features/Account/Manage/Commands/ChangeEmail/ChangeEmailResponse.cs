/*
 * The result of an e-mail change request. It carries an unchanged flag, confirmation-related flags
 * and URL, optional auth tokens and a message.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangeEmail;

public sealed class ChangeEmailResponse
{
    public bool EmailUnchanged { get; set; }
    public bool RequireConfirmedAccount { get; set; }
    public bool? DisplayConfirmAccountLink { get; set; }
    public string EmailConfirmationUrl { get; set; }
    public AuthResponse? AuthResponse { get; set; }
    public string SuccessMessage { get; set; }
}
