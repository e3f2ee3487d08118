/*
 * Maps anonymous login and token refresh, plus the PIN and pattern password changes. Login goes
 * straight to IAuthService, while the other three are sent as MediatR requests; ToHttpResult turns
 * each result into the HTTP response.
 */
using MediatR;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Application;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.RefreshToken;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePasswordPattern;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePasswordPin;
using Prirovan.DigitalLabJournal.Server.Web;

namespace Prirovan.DigitalLabJournal.Server.Endpoints;

/// <summary>Routes of <see cref="CrossCutting.Endpoints.AccountEndpoints"/> and <see cref="CrossCutting.Endpoints.ManageEndpoints"/>.</summary>
internal static class AccountApi
{
    public static IEndpointRouteBuilder MapAccountApi(this IEndpointRouteBuilder api)
    {
        // Login and refresh allow anonymous callers, because they are reached before the caller
        // holds a valid token.
        api.MapPost("account/login", (LoginCommand command, IAuthService authService) => authService.Login(command).ToHttpResult()).AllowAnonymous();
        api.MapPost("account/refresh-token", (RefreshTokenCommand command, ISender sender) => sender.Send(command).ToHttpResult()).AllowAnonymous();

        // These paths match ManageEndpoints.ChangePasswordPin and ChangePasswordPattern, so
        // renaming either side breaks the client's calls.
        api.MapPost("account/manage/password-pin", (ChangePasswordPinCommand command, ISender sender) => sender.Send(command).ToHttpResult());
        api.MapPost("account/manage/password-pattern", (ChangePasswordPatternCommand command, ISender sender) => sender.Send(command).ToHttpResult());

        return api;
    }
}
