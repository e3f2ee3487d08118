using System.Net;
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;
using Prirovan.DigitalLabJournal.Application.Departments;
using Prirovan.DigitalLabJournal.Application.Enums;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.RefreshToken;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePasswordPin;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;
using Prirovan.DigitalLabJournal.CrossCutting.Helpers;

namespace Prirovan.DigitalLabJournal.Tests.Server;

// Through the client's transport (002 ApiService) and the client's URLs; the 001 AccountsClient only wraps these calls.
public sealed class AccountApiTests : IClassFixture<ServerFactory>
{
    private readonly ServerFactory _factory;

    public AccountApiTests(ServerFactory factory) => _factory = factory;

    [Fact]
    public async Task Login_by_password_yields_tokens_with_the_claims_the_client_reads()
    {
        var response = await Login(ServerFactory.AdminPassword);

        Assert.True(response.IsSuccessStatusCode);
        Assert.False(response.Payload.RequiresTwoFactor);
        var claims = ServerFactory.ReadTokenPayload(response.Payload.AuthResponse.AccessToken);
        Assert.Equal(ServerFactory.AdminEmail, claims.GetProperty("email").GetString());
        Assert.Equal("False", claims.GetProperty("MustChangePassword").GetString());
        Assert.True(Guid.TryParse(claims.GetProperty("DepartmentId").GetString(), out _));
        Assert.Equal(new PermissionHelper().GetPermissions().Order(),
            claims.GetProperty("permissions").EnumerateArray().Select(p => p.GetString()!).Order());
        Assert.NotEmpty(response.Payload.AuthResponse.RefreshToken);
    }

    [Fact]
    public async Task Wrong_password_answers_400_on_the_password_field()
    {
        var response = await Login("wrong-password");

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        var error = Assert.Single(response.ApiErrorResponse!.ValidationErrors!);
        Assert.Equal(nameof(LoginCommand.Password), error.Name);
    }

    [Fact]
    public async Task Login_by_pin_after_setting_the_pin()
    {
        var accessToken = (await Login(ServerFactory.AdminPassword)).Payload.AuthResponse.AccessToken;
        Assert.False((await Login("4711", LoginType.LoginByPin)).IsSuccessStatusCode);

        var changed = await _factory.CreateApiService(accessToken).Post<ChangePasswordPinCommand, ChangePasswordPinResponse>(
            new ManageEndpoints().ChangePasswordPin(),
            new ChangePasswordPinCommand { CurrentPassword = ServerFactory.AdminPassword, PasswordPin = "4711", ConfirmPasswordPin = "4711" });
        Assert.True(changed.IsSuccessStatusCode);

        var response = await Login("4711", LoginType.LoginByPin);
        Assert.True(response.IsSuccessStatusCode);
        Assert.NotEmpty(response.Payload.AuthResponse.AccessToken);
    }

    [Fact]
    public async Task Invalid_pin_answers_400_with_the_validators_field_errors()
    {
        var accessToken = (await Login(ServerFactory.AdminPassword)).Payload.AuthResponse.AccessToken;

        var response = await _factory.CreateApiService(accessToken).Post<ChangePasswordPinCommand, ChangePasswordPinResponse>(
            new ManageEndpoints().ChangePasswordPin(),
            new ChangePasswordPinCommand { CurrentPassword = ServerFactory.AdminPassword, PasswordPin = "12a4", ConfirmPasswordPin = "12a4" });

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains(response.ApiErrorResponse!.ValidationErrors!, e => e.Name == nameof(ChangePasswordPinCommand.PasswordPin));
    }

    [Fact]
    public async Task Departments_with_users_need_a_token()
    {
        var endpoint = new DepartmentEndpoints().GetAll(includeUsers: true);
        var anonymous = await _factory.CreateApiService().Get<List<DepartmentResponse>>(endpoint);
        Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
        Assert.Equal(401, anonymous.ApiErrorResponse!.Status);

        var accessToken = (await Login(ServerFactory.AdminPassword)).Payload.AuthResponse.AccessToken;
        var response = await _factory.CreateApiService(accessToken).Get<List<DepartmentResponse>>(endpoint);

        var department = Assert.Single(response.Payload);
        Assert.Contains(department.Users, u => u.Email == ServerFactory.AdminEmail);
    }

    [Fact]
    public async Task Unknown_api_route_answers_404_in_the_wire_format()
    {
        var response = await _factory.CreateApiService().Get<string>("no-such-route");

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        Assert.Equal(404, response.ApiErrorResponse!.Status);
    }

    [Fact]
    public async Task An_expired_access_token_is_refreshed_once()
    {
        await using var factory = new ServerFactory { AccessTokenLifetime = TimeSpan.FromSeconds(3) };
        var login = (await factory.CreateApiService().Post<LoginCommand, LoginResponse>(new AccountEndpoints().Login(),
            new LoginCommand { Email = ServerFactory.AdminEmail, Password = ServerFactory.AdminPassword })).Payload.AuthResponse;
        await Task.Delay(TimeSpan.FromSeconds(3.5));

        var endpoint = new DepartmentEndpoints().GetAll(includeUsers: false);
        Assert.Equal(HttpStatusCode.Unauthorized, (await factory.CreateApiService(login.AccessToken).Get<List<DepartmentResponse>>(endpoint)).StatusCode);

        var refreshCommand = new RefreshTokenCommand { AccessToken = login.AccessToken, RefreshToken = login.RefreshToken };
        var refreshed = await factory.CreateApiService().Post<RefreshTokenCommand, AuthResponse>(new AccountEndpoints().RefreshToken(), refreshCommand);
        Assert.True(refreshed.IsSuccessStatusCode);
        Assert.True((await factory.CreateApiService(refreshed.Payload.AccessToken).Get<List<DepartmentResponse>>(endpoint)).IsSuccessStatusCode);

        var reused = await factory.CreateApiService().Post<RefreshTokenCommand, AuthResponse>(new AccountEndpoints().RefreshToken(), refreshCommand);
        Assert.Equal(HttpStatusCode.Unauthorized, reused.StatusCode);
    }

    private Task<ApiResponseWrapper<LoginResponse>> Login(string password, LoginType loginType = LoginType.LoginByPassword) =>
        _factory.CreateApiService().Post<LoginCommand, LoginResponse>(new AccountEndpoints().Login(),
            new LoginCommand { Email = ServerFactory.AdminEmail, Password = password, LoginType = loginType });
}
