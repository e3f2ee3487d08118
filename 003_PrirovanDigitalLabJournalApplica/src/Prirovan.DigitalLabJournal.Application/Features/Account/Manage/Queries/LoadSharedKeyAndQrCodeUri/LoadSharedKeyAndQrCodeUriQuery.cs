/*
 * Supplies what an authenticator app needs to be set up for the signed-in user: the shared key in
 * a readable form and an otpauth TOTP URI. Handle loads the user, makes sure an authenticator key
 * exists, then builds both values from the same raw key. FormatKey only shapes the display copy of
 * that key.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using System.Text;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.LoadSharedKeyAndQrCodeUri;

public sealed class LoadSharedKeyAndQrCodeUriQuery : IRequest<Result<LoadSharedKeyAndQrCodeUriResponse>>
{
    public sealed class LoadSharedKeyAndQrCodeUriQueryHandler : IRequestHandler<LoadSharedKeyAndQrCodeUriQuery, Result<LoadSharedKeyAndQrCodeUriResponse>>
    {
        private const string Issuer = "DigitalLabJournal";

        private readonly ApplicationUserManager _userManager;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IStringLocalizer<LoadSharedKeyAndQrCodeUriQueryHandler> _localizer;

        public LoadSharedKeyAndQrCodeUriQueryHandler(
            ApplicationUserManager userManager,
            IHttpContextAccessor httpContextAccessor,
            IStringLocalizer<LoadSharedKeyAndQrCodeUriQueryHandler> localizer)
        {
            _userManager = userManager;
            _httpContextAccessor = httpContextAccessor;
            _localizer = localizer;
        }

        public async Task<Result<LoadSharedKeyAndQrCodeUriResponse>> Handle(LoadSharedKeyAndQrCodeUriQuery request, CancellationToken cancellationToken)
        {
            var user = await _userManager.FindByIdAsync(_httpContextAccessor.GetUserId()!);
            if (user == null)
            {
                return Result<LoadSharedKeyAndQrCodeUriResponse>.Response.NotFound(_localizer["Unable to load user."]);
            }

            var unformattedKey = await _userManager.GetAuthenticatorKeyAsync(user);
            // A user without a key gets one created by the reset, after which the key is read
            // again so that both values below use the newly stored key. An existing key is reused,
            // not replaced.
            if (string.IsNullOrEmpty(unformattedKey))
            {
                await _userManager.ResetAuthenticatorKeyAsync(user);
                unformattedKey = await _userManager.GetAuthenticatorKeyAsync(user);
            }

            // The URI embeds the raw key unchanged as its secret, while SharedKey shows the
            // spaced, lower-case form. Issuer and email are escaped with Uri.EscapeDataString, so
            // an '@' in the email becomes %40, and digits=6 asks the app for six-digit codes.
            var response = new LoadSharedKeyAndQrCodeUriResponse
            {
                SharedKey = FormatKey(unformattedKey!),
                AuthenticatorUri = $"otpauth://totp/{Uri.EscapeDataString(Issuer)}:{Uri.EscapeDataString(user.Email!)}?secret={unformattedKey}&issuer={Uri.EscapeDataString(Issuer)}&digits=6"
            };

            return Result<LoadSharedKeyAndQrCodeUriResponse>.Response.Ok(response);
        }

        /// <summary>
        /// Splits the key into groups of four separated by single spaces, trims the trailing space
        /// and lower-cases the result. For example, ABCDEFGHIJ gives ABCD, EFGH and IJ and returns
        /// "abcd efgh ij"; Math.Min keeps the last, shorter group from reading past the end.
        /// </summary>
        private static string FormatKey(string unformattedKey)
        {
            var result = new StringBuilder();
            for (var position = 0; position < unformattedKey.Length; position += 4)
            {
                result.Append(unformattedKey.AsSpan(position, Math.Min(4, unformattedKey.Length - position))).Append(' ');
            }

            return result.ToString().TrimEnd().ToLowerInvariant();
        }
    }
}
