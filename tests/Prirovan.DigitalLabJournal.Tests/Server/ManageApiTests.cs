/*
 * Drives the in-memory server through the client's API service and endpoint URL builders, so each
 * request takes the same path a real client would. Each test creates its own confirmed user in a
 * DI scope and logs in for an access token. It then builds an API service that carries that token,
 * so tests never touch each other's accounts even though they share one server. Anonymous calls
 * use a service built without a token. Two-factor codes are computed locally from the key the
 * server hands out, and confirmation links are taken from mail the factory captured.
 */
using System.Buffers.Binary;
using System.Net;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing.Handlers;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.LoginWith2fa;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.LoginWithRecoveryCode;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangeEmail;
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
using Prirovan.DigitalLabJournal.Client.Consumers;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.ChangePassword;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Services;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Tests.Server;

// Own-account jobs through the client's transport and URLs, each on a user of its own.
public sealed class ManageApiTests : IClassFixture<ServerFactory>
{
    /// <summary>
    /// Every created user gets this password, and the Login helper always sends it. Once a user's
    /// password changes, Login fails for that user, which the password test relies on.
    /// </summary>
    private const string Password = "Passw0rd!";

    private readonly ServerFactory _factory;
    private readonly ManageEndpoints _manage = new();
    private readonly AccountEndpoints _account = new();

    /// <summary>
    /// xUnit gives every test in this class the same ServerFactory, so its server and user store
    /// persist between tests. The distinct email in each test is what keeps their users apart.
    /// </summary>
    public ManageApiTests(ServerFactory factory) => _factory = factory;

    [Fact]
    public async Task Profile_is_updated_but_not_with_an_empty_name()
    {
        var api = _factory.CreateApiService(await CreateUserAndLogin("profile@test.local"));

        // The empty Name is rejected with 400, and the error is keyed by the property name rather
        // than just a message.
        var empty = await api.Put<UpdateUserProfileCommand, string>(_manage.UpdateUserProfile(), new UpdateUserProfileCommand { Name = "", Surname = "Curie" });
        Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
        Assert.Contains(empty.ApiErrorResponse!.ValidationErrors!, e => e.Name == nameof(UpdateUserProfileCommand.Name));

        var updated = await api.Put<UpdateUserProfileCommand, string>(_manage.UpdateUserProfile(),
            new UpdateUserProfileCommand { Name = "Marie", Surname = "Curie", PhoneNumber = "+33 1 23" });
        Assert.True(updated.IsSuccessStatusCode);
        // Reading the profile back checks that the PUT was stored. Comparing a tuple shows all
        // three fields at once when one differs.
        var user = (await api.Get<GetCurrentUserForEditResponse>(_manage.GetUser())).Payload;
        Assert.Equal(("Marie", "Curie", "+33 1 23"), (user.Name, user.Surname, user.PhoneNumber));
    }

    [Fact]
    public async Task Own_password_is_changed_only_with_the_current_password()
    {
        // ManageClient wraps the token-bearing service, so the password change runs through the
        // client's own consumer code.
        var manage = new ManageClient(_factory.CreateApiService(await CreateUserAndLogin("password@test.local")), _manage);

        // A wrong current password with a valid new pair gives 400 and leaves the password
        // unchanged. That is why the next call can still pass the original Password.
        var wrong = await manage.ChangePassword(new ChangePasswordCommand { OldPassword = "Wrong0!x", NewPassword = "Changed0!", ConfirmNewPassword = "Changed0!" });
        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
        Assert.True((await manage.ChangePassword(new ChangePasswordCommand { OldPassword = Password, NewPassword = "Changed0!", ConfirmNewPassword = "Changed0!" })).IsSuccessStatusCode);

        // Login sends the old password, so this failure shows it was replaced. The direct post
        // below proves the new one works.
        Assert.False((await Login("password@test.local")).IsSuccessStatusCode);
        var login = await _factory.CreateApiService().Post<LoginCommand, LoginResponse>(_account.Login(), new LoginCommand { Email = "password@test.local", Password = "Changed0!" });
        Assert.True(login.IsSuccessStatusCode);
    }

    [Fact]
    public async Task Uploaded_avatar_is_served_from_its_url_and_kept()
    {
        var api = _factory.CreateApiService(await CreateUserAndLogin("avatar@test.local"));
        // The part names are the form fields the upload posts, and FileRenameAllowed goes as the
        // text "False".
        var content = new MultipartFormDataContent
        {
            { new ByteArrayContent([1, 2, 3]), "File", "me.png" },
            { new StringContent("False"), "FileRenameAllowed" }
        };

        var uploaded = await api.PostFormData<MultipartFormDataContent, FileMetaData>(new FileUploadEndpoints().UploadFile(), content);
        Assert.Equal(HttpStatusCode.Created, uploaded.StatusCode);
        // A plain client without a token fetches the returned FileUri, and the bytes must match
        // those uploaded.
        Assert.Equal([1, 2, 3], await _factory.CreateClient().GetByteArrayAsync(uploaded.Payload.FileUri));

        // The avatar update's response is not checked here; the GET that follows verifies that the
        // URI and the added flag were stored.
        await api.Put<UpdateUserAvatarCommand, string>(_manage.UpdateUserAvatar(), new UpdateUserAvatarCommand { AvatarUri = uploaded.Payload.FileUri, IsAvatarAdded = true });
        var avatar = (await api.Get<GetUserAvatarForEditResponse>(_manage.GetUserAvatar())).Payload;
        Assert.True(avatar.IsAvatarAdded);
        Assert.Equal(uploaded.Payload.FileUri, avatar.AvatarUri);
    }

    [Fact]
    public async Task Email_change_takes_effect_through_the_mailed_link()
    {
        var api = _factory.CreateApiService(await CreateUserAndLogin("old@test.local"));

        // The change only takes effect once confirmed, so the new address cannot log in yet.
        var changed = await api.Post<ChangeEmailCommand, ChangeEmailResponse>(_manage.ChangeEmail(), new ChangeEmailCommand { NewEmail = "new@test.local" });
        Assert.True(changed.Payload.RequireConfirmedAccount);
        Assert.False((await Login("new@test.local")).IsSuccessStatusCode);

        // The regex captures the query string after the ConfirmEmailChange path in the captured
        // mail. ParseQuery then decodes userId, email and code, and these are posted anonymously,
        // as opening the link would.
        var query = QueryHelpers.ParseQuery(Regex.Match(_factory.ReadMail("new@test.local"), @"account/manage/ConfirmEmailChange(\?\S+)").Groups[1].Value);
        var confirmed = await _factory.CreateApiService().Post<ConfirmEmailChangeCommand, string>(_manage.ConfirmEmailChange(),
            new ConfirmEmailChangeCommand { UserId = query["userId"]!, Email = query["email"]!, Code = query["code"]! });
        Assert.True(confirmed.IsSuccessStatusCode);
        Assert.True((await Login("new@test.local")).IsSuccessStatusCode);
    }

    [Fact]
    public async Task Authenticator_enables_two_factor_login_and_recovery_codes_are_used_once()
    {
        const string email = "twofactor@test.local";
        var api = _factory.CreateApiService(await CreateUserAndLogin(email));
        // The shared key may contain spaces; Totp strips them before decoding.
        var sharedKey = (await api.Get<LoadSharedKeyAndQrCodeUriResponse>(_manage.LoadSharedKeyAndQrCodeUri())).Payload.SharedKey;

        var wrong = await api.Post<EnableAuthenticatorCommand, EnableAuthenticatorResponse>(_manage.EnableAuthenticator(), new EnableAuthenticatorCommand { Code = "000000" });
        // The rejected code comes back as exactly one validation error on the Code property.
        Assert.Equal(nameof(EnableAuthenticatorCommand.Code), Assert.Single(wrong.ApiErrorResponse!.ValidationErrors!).Name);
        var enabled = await api.Post<EnableAuthenticatorCommand, EnableAuthenticatorResponse>(_manage.EnableAuthenticator(), new EnableAuthenticatorCommand { Code = Totp(sharedKey) });
        Assert.True(enabled.Payload.ShowRecoveryCodes);
        // Enabling returns ten recovery codes together with the flag that tells the client to show
        // them.
        Assert.Equal(10, enabled.Payload.RecoveryCodes.Length);
        Assert.True((await api.Get<CheckUser2FaStateResponse>(_manage.CheckUser2FaState())).Payload.IsTwoFactorEnabled);

        // With two-factor on, a password login returns RequiresTwoFactor instead of a finished
        // login. The loginWith2Fa route itself is served as an HTML page.
        Assert.True((await Login(email)).Payload.RequiresTwoFactor);
        using var page = await _factory.CreateClient().GetAsync($"/account/loginWith2Fa/{email}");
        Assert.Equal("text/html", page.Content.Headers.ContentType!.MediaType);
        var anonymous = _factory.CreateApiService();
        // The same command object is reused. The wrong code is sent first and gets 400, then the
        // command is changed to a fresh code, which yields an access token.
        var twoFactor = new LoginWith2FaCommand { UserName = email, Password = Password, TwoFactorCode = "000000" };
        Assert.Equal(HttpStatusCode.BadRequest, (await anonymous.Post<LoginWith2FaCommand, LoginWith2FaResponse>(_account.LoginWith2Fa(), twoFactor)).StatusCode);
        twoFactor.TwoFactorCode = Totp(sharedKey);
        Assert.NotEmpty((await anonymous.Post<LoginWith2FaCommand, LoginWith2FaResponse>(_account.LoginWith2Fa(), twoFactor)).Payload.AuthResponse.AccessToken);

        // The first recovery code signs in once, and reusing the same command is rejected with
        // 400.
        var recovery = new LoginWithRecoveryCodeCommand { UserName = email, RecoveryCode = enabled.Payload.RecoveryCodes[0] };
        Assert.True((await anonymous.Post<LoginWithRecoveryCodeCommand, LoginWithRecoveryCodeResponse>(_account.LoginWithRecoveryCode(), recovery)).IsSuccessStatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await anonymous.Post<LoginWithRecoveryCodeCommand, LoginWithRecoveryCodeResponse>(_account.LoginWithRecoveryCode(), recovery)).StatusCode);

        // Regenerating replaces the set, so index 1, a code that was never used, is absent from
        // the new codes.
        var renewed = (await api.Post<GenerateRecoveryCodesResponse>(_manage.GenerateRecoveryCodes())).Payload.RecoveryCodes;
        Assert.DoesNotContain(enabled.Payload.RecoveryCodes[1], renewed);

        // Resetting the authenticator returns fresh tokens, and afterwards a password login no
        // longer asks for a second factor.
        var reset = await api.Post<ResetAuthenticatorResponse>(_manage.ResetAuthenticator());
        Assert.NotEmpty(reset.Payload.AuthResponse.AccessToken);
        Assert.False((await Login(email)).Payload.RequiresTwoFactor);
    }

    [Fact]
    public async Task External_login_returns_to_the_client_and_yields_the_products_tokens()
    {
        // The cookie handler sits on the test server's handler and keeps cookies across requests.
        // Both HttpClients and the API service share it. Passing false means disposing a client
        // leaves the shared handler open.
        var cookies = new CookieContainerHandler { InnerHandler = _factory.Server.CreateHandler() };
        var api = new ApiService(new SharedHandlerFactory(cookies));

        // A bare localhost return URL and a foreign absolute one both redirect to the client's
        // ExternalLogin page.
        using var challenge = await new HttpClient(cookies, false).GetAsync("http://localhost/api/account/ExternalLogins/microsoft-account-login?returnurl=localhost");
        Assert.Equal(HttpStatusCode.Redirect, challenge.StatusCode);
        Assert.Equal("http://localhost/account/ExternalLogin", challenge.Headers.Location!.ToString());
        using var foreign = await new HttpClient(cookies, false).GetAsync("http://localhost/api/account/ExternalLogins/microsoft-account-login?returnurl=https://example.org");
        Assert.Equal("http://localhost/account/ExternalLogin", foreign.Headers.Location!.ToString());

        // This runs through the same cookie handler, so cookies set during the challenges travel
        // with it. The token's email claim is read from its payload, and a second registration
        // with those cookies gets 500.
        var login = await api.Post<LoginResponse>(_account.RegisterExternalLogin());
        Assert.Equal("external.user@digitallabjournal.local", ServerFactory.ReadTokenPayload(login.Payload.AuthResponse.AccessToken).GetProperty("email").GetString());
        Assert.Equal(HttpStatusCode.InternalServerError, (await api.Post<LoginResponse>(_account.RegisterExternalLogin())).StatusCode);
    }

    /// <summary>
    /// The async scope disposes the scoped user manager before login. EmailConfirmed is set at
    /// creation, and the method returns the access token from a normal password login.
    /// </summary>
    private async Task<string> CreateUserAndLogin(string email)
    {
        await using (var scope = _factory.Services.CreateAsyncScope())
        {
            var user = new DrasalixUser { UserName = email, Email = email, EmailConfirmed = true, Name = "Test" };
            Assert.True((await scope.ServiceProvider.GetRequiredService<ApplicationUserManager>().CreateAsync(user, Password)).Succeeded);
        }

        return (await Login(email)).Payload.AuthResponse.AccessToken;
    }

    /// <summary>
    /// Logs in anonymously and returns the whole wrapper, so callers can check the status code or
    /// RequiresTwoFactor.
    /// </summary>
    private Task<ApiResponseWrapper<LoginResponse>> Login(string email) =>
        _factory.CreateApiService().Post<LoginCommand, LoginResponse>(_account.Login(), new LoginCommand { Email = email, Password = Password });

    /// <summary>RFC 6238: HMAC-SHA1 over the 30-second step, 6 digits, from the base32 shared key.</summary>
    private static string Totp(string sharedKey)
    {
        // Each base32 character becomes its alphabet index as 5 bits, for example 'B' becomes 1,
        // which is "00001". The results are joined into one bit string.
        var bits = string.Concat(sharedKey.Replace(" ", string.Empty).ToUpperInvariant()
            .Select(c => Convert.ToString("ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".IndexOf(c), 2).PadLeft(5, '0')));
        // The bit string is cut into 8-bit bytes, and trailing bits that don't fill a byte are
        // dropped. For example, 16 characters give 80 bits, which is 10 bytes.
        var key = Enumerable.Range(0, bits.Length / 8).Select(i => Convert.ToByte(bits.Substring(i * 8, 8), 2)).ToArray();
        var counter = new byte[8];
        // The counter is Unix seconds divided by 30, written as 8 big-endian bytes; 95 seconds
        // gives step 3. The code changes every 30 seconds.
        BinaryPrimitives.WriteInt64BigEndian(counter, DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30);
        var hash = HMACSHA1.HashData(key, counter);
        // The low nibble of the last byte picks an offset from 0 to 15. The 20-byte SHA1 hash
        // always has 4 bytes there. The top bit is cleared and the value is reduced mod 1,000,000
        // and zero-padded, so 4660 becomes "004660".
        return ((BinaryPrimitives.ReadInt32BigEndian(hash.AsSpan(hash[^1] & 0x0F)) & 0x7FFFFFFF) % 1_000_000).ToString("D6");
    }

    /// <summary>
    /// Hands out clients on the shared cookie handler with base address /api/, so relative
    /// endpoints resolve there. Passing false keeps that handler alive for every client created.
    /// </summary>
    private sealed class SharedHandlerFactory(HttpMessageHandler handler) : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => new(handler, false) { BaseAddress = new Uri("http://localhost/api/") };
    }
}
