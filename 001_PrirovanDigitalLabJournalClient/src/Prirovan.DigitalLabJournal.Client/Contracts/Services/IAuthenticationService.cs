/*
 * Contract for signing in and out with an AuthResponse, re-authenticating, and tracking whether a
 * password change is required.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;

namespace Prirovan.DigitalLabJournal.Client.Contracts.Services;

public interface IAuthenticationService
{
    Task Login(AuthResponse authResponse);
    Task ReAuthenticate(AuthResponse authResponse);
    Task Logout();
    Task DisableRequiredChangePassword();
    Task<bool> CheckShouldChangePassword();
}
