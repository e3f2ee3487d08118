/*
 * Maps the account sign-in steps and the current user's self-service routes onto a route builder.
 * Nearly every route forwards its bound body, or a freshly built request object, to MediatR's
 * ISender and turns the returned result into an HTTP answer with ToHttpResult. The sign-in steps
 * and the email-change confirmation are marked anonymous. The other routes carry no AllowAnonymous
 * and keep whatever authorization the builder applies. Two routes are handled here rather than by
 * a handler: the external-login challenge, which picks a safe return origin, and file upload,
 * which stores the form's file through the storage chosen at request time. UseUploadedFiles serves
 * the on-premises upload folder.
 */
using MediatR;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.FileProviders;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Storage;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.ConfirmEmail;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.ForgotPassword;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.LoginWith2fa;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.LoginWithRecoveryCode;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.RegisterExternalLogin;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangeEmail;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePassword;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ConfirmEmailChange;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.EnableAuthenticator;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ResetAuthenticator;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.UpdateUserAvatar;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.UpdateUserProfile;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.CheckUser2FaState;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.GenerateRecoveryCodes;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.GetUser;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.GetUserAvatar;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.LoadSharedKeyAndQrCodeUri;
using Prirovan.DigitalLabJournal.Server.Services.Storage;
using Prirovan.DigitalLabJournal.Server.Web;

namespace Prirovan.DigitalLabJournal.Server.Endpoints;

/// <summary>Own-account routes of <see cref="CrossCutting.Endpoints.AccountEndpoints"/>, <see cref="CrossCutting.Endpoints.ManageEndpoints"/>
/// and <see cref="CrossCutting.Endpoints.FileUploadEndpoints"/>, and the external login's start.</summary>
internal static class ManageApi
{
    public static IEndpointRouteBuilder MapManageApi(this IEndpointRouteBuilder api)
    {
        // These sign-in and recovery steps run before the caller holds a token, so each one is
        // anonymous.
        api.MapPost("account/login-2fa", (LoginWith2FaCommand command, ISender sender) => sender.Send(command).ToHttpResult()).AllowAnonymous();
        api.MapPost("account/login-recovery-code", (LoginWithRecoveryCodeCommand command, ISender sender) => sender.Send(command).ToHttpResult()).AllowAnonymous();
        api.MapPost("account/confirm-email", (ConfirmEmailCommand command, ISender sender) => sender.Send(command).ToHttpResult()).AllowAnonymous();
        api.MapPost("account/forget-password", (ForgetPasswordCommand command, ISender sender) => sender.Send(command).ToHttpResult()).AllowAnonymous();
        // The provider name comes from the path. For example, "Google-account-login" binds
        // provider to "Google".
        api.MapGet("account/ExternalLogins/{provider}-account-login", ChallengeExternalLogin).AllowAnonymous();
        // The command is sent empty; nothing is read from the request body here.
        api.MapPost("account/external-login", (ISender sender) => sender.Send(new RegisterExternalLoginCommand()).ToHttpResult()).AllowAnonymous();

        // From here on the routes act on the signed-in user and carry no AllowAnonymous.
        api.MapGet("account/manage/profile", (ISender sender) => sender.Send(new GetCurrentUserForEditQuery()).ToHttpResult());
        api.MapPut("account/manage/profile", (UpdateUserProfileCommand command, ISender sender) => sender.Send(command).ToHttpResult());
        api.MapGet("account/manage/avatar", (ISender sender) => sender.Send(new GetUserAvatarForEditQuery()).ToHttpResult());
        api.MapPut("account/manage/avatar", (UpdateUserAvatarCommand command, ISender sender) => sender.Send(command).ToHttpResult());
        api.MapGet("account/manage/authenticator", (ISender sender) => sender.Send(new LoadSharedKeyAndQrCodeUriQuery()).ToHttpResult());
        api.MapPost("account/manage/authenticator/enable", (EnableAuthenticatorCommand command, ISender sender) => sender.Send(command).ToHttpResult());
        api.MapPost("account/manage/authenticator/reset", (ISender sender) => sender.Send(new ResetAuthenticatorCommand()).ToHttpResult());
        api.MapGet("account/manage/2fa", (ISender sender) => sender.Send(new CheckUser2FaStateQuery()).ToHttpResult());
        // Each POST generates a new set of recovery codes, even though the request type is a
        // query.
        api.MapPost("account/manage/recovery-codes", (ISender sender) => sender.Send(new GenerateRecoveryCodesQuery()).ToHttpResult());
        api.MapPost("account/manage/email", (ChangeEmailCommand command, ISender sender) => sender.Send(command).ToHttpResult());
        // Unlike the other manage routes, confirming an email change is anonymous.
        api.MapPost("account/manage/email/confirm", (ConfirmEmailChangeCommand command, ISender sender) => sender.Send(command).ToHttpResult()).AllowAnonymous();
        api.MapPost("account/manage/password", (ChangePasswordCommand command, ISender sender) => sender.Send(command).ToHttpResult());

        // Upload has no AllowAnonymous, so it keeps the builder's authorization.
        api.MapPost("files", UploadFile);

        return api;
    }

    /// <summary>Serves the uploaded files (folder "Files:UploadPath") under "/uploads".</summary>
    public static WebApplication UseUploadedFiles(this WebApplication app)
    {
        // The folder comes from OnPremisesFileStorageService, the same place on-premises uploads
        // are written, and is exposed under its RequestPath. Files stored elsewhere are not served
        // here.
        app.UseStaticFiles(new StaticFileOptions
        {
            FileProvider = new PhysicalFileProvider(OnPremisesFileStorageService.GetUploadFolder(app.Environment, app.Configuration)),
            RequestPath = OnPremisesFileStorageService.RequestPath
        });
        return app;
    }

    /// <summary>Hands over to the provider's sign-in, which returns to the client's external-login page (host from "returnurl" when it names this server, else this server).</summary>
    private static async Task<IResult> ChallengeExternalLogin(string provider, string? returnUrl, HttpRequest request, SignInManager<DrasalixUser> signInManager)
    {
        // The provider is matched case-insensitively against the configured external schemes. An
        // unknown name answers 404 and no challenge is issued.
        var scheme = (await signInManager.GetExternalAuthenticationSchemesAsync()).FirstOrDefault(s => string.Equals(s.Name, provider, StringComparison.OrdinalIgnoreCase));
        if (scheme is null)
        {
            return ApiResults.Error(StatusCodes.Status404NotFound, $"The external login provider '{provider}' is not configured.");
        }

        var ownOrigin = $"{request.Scheme}://{request.Host}{request.PathBase}";
        var origin = string.IsNullOrWhiteSpace(returnUrl) ? ownOrigin
            : returnUrl.Contains("://") ? returnUrl.TrimEnd('/') : $"{request.Scheme}://{returnUrl.TrimEnd('/')}";
        if (!Uri.TryCreate(origin, UriKind.Absolute, out var target) || !string.Equals(target.Authority, request.Host.Value, StringComparison.OrdinalIgnoreCase))
        {
            origin = ownOrigin;
        }
        // The chosen origin plus "/account/ExternalLogin" becomes the redirect the provider
        // returns to after sign-in. The challenge itself goes to the scheme's exact configured
        // name.
        return Results.Challenge(signInManager.ConfigureExternalAuthenticationProperties(scheme.Name, $"{origin}/account/ExternalLogin"), [scheme.Name]);
    }

    /// <summary>Stores the form's "File" where the stored file storage setting says and answers its URL.</summary>
    private static async Task<IResult> UploadFile(HttpRequest request, IStorageProvider storageProvider)
    {
        // The form is read only when the request has form content, so a JSON or empty body gives a
        // null file instead of an exception.
        var file = request.HasFormContentType ? (await request.ReadFormAsync()).Files["File"] : null;
        // A missing or zero-byte file answers 400, with the validation error keyed "File" so
        // clients can attach it to the field.
        if (file is null || file.Length == 0)
        {
            return ApiResults.Error(StatusCodes.Status400BadRequest, "A file is required.", [KeyValuePair.Create("File", "A file is required.")]);
        }

        // The storage instance is resolved per request, so a change to the stored setting applies
        // to the next upload without a restart.
        var storage = await storageProvider.InvokeInstanceAsync();
        // This server's origin is passed so storage that serves files itself can return an
        // absolute URL. The stored file's metadata is answered as 201 Created.
        return Result<FileMetaData>.Response.Created(await storage.UploadFile(file, string.Empty, baseUrl: $"{request.Scheme}://{request.Host}{request.PathBase}"))
            .ToHttpResult();
    }
}
