/*
 * Holds the new auth tokens issued after an authenticator reset and a status message.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ResetAuthenticator;

public sealed class ResetAuthenticatorResponse
{
    public AuthResponse AuthResponse { get; set; }
    public string StatusMessage { get; set; }
}
