/*
 * Contract for one account's self-service operations, implemented by ManageClient. Every method
 * takes either nothing or a single command, and returns an ApiResponseWrapper whose status the
 * caller must check.
 */
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.GetUser;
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
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Contracts.Consumers;

public interface IManageClient
{
    /// <summary>
    /// Takes no user id; the caller never names the target account.
    /// </summary>
    Task<ApiResponseWrapper<GetCurrentUserForEditResponse>> GetUser();
    Task<ApiResponseWrapper<string>> UpdateUserProfile(UpdateUserProfileCommand request);
    Task<ApiResponseWrapper<GetUserAvatarForEditResponse>> GetUserAvatar();
    Task<ApiResponseWrapper<string>> UpdateUserAvatar(UpdateUserAvatarCommand request);
    Task<ApiResponseWrapper<LoadSharedKeyAndQrCodeUriResponse>> LoadSharedKeyAndQrCodeUri();
    Task<ApiResponseWrapper<EnableAuthenticatorResponse>> EnableAuthenticator(EnableAuthenticatorCommand request);
    /// <summary>
    /// Takes no input, and no command is sent for it.
    /// </summary>
    Task<ApiResponseWrapper<ResetAuthenticatorResponse>> ResetAuthenticator();
    Task<ApiResponseWrapper<CheckUser2FaStateResponse>> CheckUser2FaState();
    /// <summary>
    /// Declared alongside the queries, but ManageClient sends it as a POST.
    /// </summary>
    Task<ApiResponseWrapper<GenerateRecoveryCodesResponse>> GenerateRecoveryCodes();
    /// <summary>
    /// Pairs with ConfirmEmailChange as the first of two calls.
    /// </summary>
    Task<ApiResponseWrapper<ChangeEmailResponse>> ChangeEmail(ChangeEmailCommand request);
    Task<ApiResponseWrapper<string>> ConfirmEmailChange(ConfirmEmailChangeCommand request);
    Task<ApiResponseWrapper<string>> ChangePassword(ChangePasswordCommand request);
}
