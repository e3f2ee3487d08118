/*
 * Contract for logging in and for issuing an access and refresh token pair for a user, returned as
 * a tuple.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Application;

using Common.Models;
using Common.Models.Email;

using Entities.Identity;
using Features.Account.Commands.Login;

public interface IAuthService
{
    Task<Result<LoginResponse>> Login(LoginCommand request);

    Task<(string accessToken, string refreshToken)> GenerateAccessAndRefreshTokens(DrasalixUser user, bool hasPassword = true);
}
