/*
 * Declares the asynchronous calls the client makes for account and sign-in flows, each returning
 * its result inside an ApiResponseWrapper. Every member except two takes a single command object.
 * RegisterExternalLogin and Logout take no arguments, and Login also takes an error callback.
 */
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.Register;
using Prirovan.DigitalLabJournal.CrossCutting;
using System.Threading.Tasks;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.LoginWith2fa;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.LoginWithRecoveryCode;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.ForgotPassword;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.ResetPassword;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.ConfirmEmail;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.ResendEmailConfirmation;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;
using System;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.RefreshToken;
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;

namespace Prirovan.DigitalLabJournal.Client.Contracts.Consumers
{
    public interface IAccountsClient
    {
        Task<ApiResponseWrapper<RegisterResponse>> Register(RegisterCommand request);
        /// <summary>
        /// Takes no input, yet returns the same response type as Login.
        /// </summary>
        Task<ApiResponseWrapper<LoginResponse>> RegisterExternalLogin();
        /// <summary>
        /// Only this call takes an onError callback, which receives an ApiErrorResponse when the
        /// call fails.
        /// </summary>
        Task<ApiResponseWrapper<LoginResponse>> Login(LoginCommand request, Action<ApiErrorResponse> onError);
        /// <summary>
        /// Logout, ResetPassword and ConfirmEmail return only a string payload.
        /// </summary>
        Task<ApiResponseWrapper<string>> Logout();
        Task<ApiResponseWrapper<LoginWith2FaResponse>> LoginWith2Fa(LoginWith2FaCommand request);
        Task<ApiResponseWrapper<LoginWithRecoveryCodeResponse>> LoginWithRecoveryCode(LoginWithRecoveryCodeCommand request);
        Task<ApiResponseWrapper<ForgetPasswordResponse>> ForgetPassword(ForgetPasswordCommand request);
        Task<ApiResponseWrapper<string>> ResetPassword(ResetPasswordCommand request);
        Task<ApiResponseWrapper<string>> ConfirmEmail(ConfirmEmailCommand request);
        Task<ApiResponseWrapper<ResendEmailConfirmationResponse>> ResendEmailConfirmation(ResendEmailConfirmationCommand request);
        /// <summary>
        /// Returns an AuthResponse, not the LoginResponse that Login returns.
        /// </summary>
        Task<ApiResponseWrapper<AuthResponse>> RefreshToken(RefreshTokenCommand request);
    }
}
