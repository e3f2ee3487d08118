/*
 * Sends each account operation as a POST through IApiService, to a relative URL built by
 * AccountEndpoints. The operations are registration, external login, login, logout, two-factor and
 * recovery-code login, password reset, email confirmation and token refresh. Every method except
 * Login returns the wrapper untouched, so status checks are left to the caller. Login alone checks
 * the status and reports failures through a callback. RegisterExternalLogin also passes the
 * ExternalAuthClient name, which is the HttpClient that HttpClientExtensions sets up to send
 * browser credentials.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.ConfirmEmail;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.ForgotPassword;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.LoginWith2fa;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.LoginWithRecoveryCode;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.RefreshToken;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.Register;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.ResendEmailConfirmation;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.ResetPassword;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Consumers;

public sealed class AccountsClient : IAccountsClient
{
    /// <summary>
    /// Performs the HTTP calls; endpoints only supply the paths.
    /// </summary>
    private readonly IApiService _apiService;
    private readonly AccountEndpoints _endpoints;

    public AccountsClient(IApiService apiService, AccountEndpoints endpoints)
    {
        _apiService = apiService;
        _endpoints = endpoints;
    }

    public Task<ApiResponseWrapper<RegisterResponse>> Register(RegisterCommand request) =>
        _apiService.Post<RegisterCommand, RegisterResponse>(_endpoints.Register(), request);

    /// <summary>
    /// Takes no body. The second argument names the credential-including HttpClient rather than the
    /// default one.
    /// </summary>
    public Task<ApiResponseWrapper<LoginResponse>> RegisterExternalLogin() =>
        _apiService.Post<LoginResponse>(_endpoints.RegisterExternalLogin(), HttpClientExtensions.ExternalAuthClient);

    /// <summary>
    /// Unlike the other methods, a failure does not reach the caller as a wrapper; it arrives
    /// through onError instead.
    /// </summary>
    public async Task<ApiResponseWrapper<LoginResponse>> Login(LoginCommand request, Action<ApiErrorResponse> onError)
    {
        var response = await _apiService.Post<LoginCommand, LoginResponse>(_endpoints.Login(), request);

        if (response.IsSuccessStatusCode)
            return response;

        // If the server gave no parseable error body, a bare ApiErrorResponse is built from the
        // status code alone. For example, a 401 with an empty body reaches onError as an
        // ApiErrorResponse with Status 401.
        onError(response.ApiErrorResponse ?? new ApiErrorResponse { Status = (int)response.StatusCode });
        // The null is hidden from the compiler by the ! operator, so a caller that ignores onError
        // must still check for null before using the result.
        return null!;
    }

    /// <summary>
    /// Logout sends no body, and the reply is read as a plain string.
    /// </summary>
    public Task<ApiResponseWrapper<string>> Logout() => _apiService.Post<string>(_endpoints.Logout());

    public Task<ApiResponseWrapper<LoginWith2FaResponse>> LoginWith2Fa(LoginWith2FaCommand request) =>
        _apiService.Post<LoginWith2FaCommand, LoginWith2FaResponse>(_endpoints.LoginWith2Fa(), request);

    public Task<ApiResponseWrapper<LoginWithRecoveryCodeResponse>> LoginWithRecoveryCode(LoginWithRecoveryCodeCommand request) =>
        _apiService.Post<LoginWithRecoveryCodeCommand, LoginWithRecoveryCodeResponse>(_endpoints.LoginWithRecoveryCode(), request);

    public Task<ApiResponseWrapper<ForgetPasswordResponse>> ForgetPassword(ForgetPasswordCommand request) =>
        _apiService.Post<ForgetPasswordCommand, ForgetPasswordResponse>(_endpoints.ForgetPassword(), request);

    public Task<ApiResponseWrapper<string>> ResetPassword(ResetPasswordCommand request) =>
        _apiService.Post<ResetPasswordCommand, string>(_endpoints.ResetPassword(), request);

    public Task<ApiResponseWrapper<string>> ConfirmEmail(ConfirmEmailCommand request) =>
        _apiService.Post<ConfirmEmailCommand, string>(_endpoints.ConfirmEmail(), request);

    public Task<ApiResponseWrapper<ResendEmailConfirmationResponse>> ResendEmailConfirmation(ResendEmailConfirmationCommand request) =>
        _apiService.Post<ResendEmailConfirmationCommand, ResendEmailConfirmationResponse>(_endpoints.ResendEmailConfirmation(), request);

    /// <summary>
    /// Returns a full AuthResponse rather than a feature-specific response type.
    /// </summary>
    public Task<ApiResponseWrapper<AuthResponse>> RefreshToken(RefreshTokenCommand request) =>
        _apiService.Post<RefreshTokenCommand, AuthResponse>(_endpoints.RefreshToken(), request);
}
