/*
 * Covers one account's own settings: profile and avatar, authenticator setup and reset, 2FA state,
 * recovery codes, email change and password change. Each method is a single IApiService call at a
 * ManageEndpoints URL. Reads use GET, profile and avatar updates use PUT, and the rest use POST.
 * The POST group includes ResetAuthenticator and GenerateRecoveryCodes, which send no body. No URL
 * carries a user id, so this class never chooses which account is affected.
 */
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.GetUser;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.ChangeEmail;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.ChangePassword;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.ConfirmEmailChange;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.EnableAuthenticator;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.ResetAuthenticator;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.UpdateUserAvatar;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.UpdateUserProfile;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Queries.CheckUser2FaState;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Queries.GenerateRecoveryCodes;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Queries.GetUserAvatar;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Queries.LoadSharedKeyAndQrCodeUri;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Consumers;

public sealed class ManageClient : IManageClient
{
    private readonly IApiService _apiService;
    private readonly ManageEndpoints _endpoints;

    public ManageClient(IApiService apiService, ManageEndpoints endpoints)
    {
        _apiService = apiService;
        _endpoints = endpoints;
    }

    /// <summary>
    /// Takes no id, unlike UsersClient.GetUser, which addresses a user by id.
    /// </summary>
    public Task<ApiResponseWrapper<GetCurrentUserForEditResponse>> GetUser() =>
        _apiService.Get<GetCurrentUserForEditResponse>(_endpoints.GetUser());

    public Task<ApiResponseWrapper<string>> UpdateUserProfile(UpdateUserProfileCommand request) =>
        _apiService.Put<UpdateUserProfileCommand, string>(_endpoints.UpdateUserProfile(), request);

    public Task<ApiResponseWrapper<GetUserAvatarForEditResponse>> GetUserAvatar() =>
        _apiService.Get<GetUserAvatarForEditResponse>(_endpoints.GetUserAvatar());

    /// <summary>
    /// The avatar goes as a PUT body inside the command; the reply is only a string.
    /// </summary>
    public Task<ApiResponseWrapper<string>> UpdateUserAvatar(UpdateUserAvatarCommand request) =>
        _apiService.Put<UpdateUserAvatarCommand, string>(_endpoints.UpdateUserAvatar(), request);

    public Task<ApiResponseWrapper<LoadSharedKeyAndQrCodeUriResponse>> LoadSharedKeyAndQrCodeUri() =>
        _apiService.Get<LoadSharedKeyAndQrCodeUriResponse>(_endpoints.LoadSharedKeyAndQrCodeUri());

    public Task<ApiResponseWrapper<EnableAuthenticatorResponse>> EnableAuthenticator(EnableAuthenticatorCommand request) =>
        _apiService.Post<EnableAuthenticatorCommand, EnableAuthenticatorResponse>(_endpoints.EnableAuthenticator(), request);

    /// <summary>
    /// A POST with no body; the call itself triggers the reset.
    /// </summary>
    public Task<ApiResponseWrapper<ResetAuthenticatorResponse>> ResetAuthenticator() =>
        _apiService.Post<ResetAuthenticatorResponse>(_endpoints.ResetAuthenticator());

    /// <summary>
    /// A read-only GET that reports the 2FA state.
    /// </summary>
    public Task<ApiResponseWrapper<CheckUser2FaStateResponse>> CheckUser2FaState() =>
        _apiService.Get<CheckUser2FaStateResponse>(_endpoints.CheckUser2FaState());

    /// <summary>
    /// A POST with no body, even though its type sits under Queries; each call is sent as a new
    /// request.
    /// </summary>
    public Task<ApiResponseWrapper<GenerateRecoveryCodesResponse>> GenerateRecoveryCodes() =>
        _apiService.Post<GenerateRecoveryCodesResponse>(_endpoints.GenerateRecoveryCodes());

    /// <summary>
    /// Changing the email takes two calls: this one, then ConfirmEmailChange with its own command.
    /// </summary>
    public Task<ApiResponseWrapper<ChangeEmailResponse>> ChangeEmail(ChangeEmailCommand request) =>
        _apiService.Post<ChangeEmailCommand, ChangeEmailResponse>(_endpoints.ChangeEmail(), request);

    public Task<ApiResponseWrapper<string>> ConfirmEmailChange(ConfirmEmailChangeCommand request) =>
        _apiService.Post<ConfirmEmailChangeCommand, string>(_endpoints.ConfirmEmailChange(), request);

    public Task<ApiResponseWrapper<string>> ChangePassword(ChangePasswordCommand request) =>
        _apiService.Post<ChangePasswordCommand, string>(_endpoints.ChangePassword(), request);
}
