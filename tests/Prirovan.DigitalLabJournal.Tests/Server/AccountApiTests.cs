/*
 * Calls the account and department endpoints of the ServerFactory test server through ApiService
 * and the endpoint URL builders, logging in as the factory's administrator where a token is
 * needed. It checks that a malformed PIN gives 400 with a field error, that listing departments
 * with users needs a bearer token, and that an unknown route still answers in the error wire
 * format with 404.
 */
using System.Net;
using Prirovan.DigitalLabJournal.Application.Departments;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePasswordPin;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Tests.Server;

// Through the client's transport (002 ApiService) and the client's URLs; the log-in itself runs through the client's code in ClientLogIn.
public sealed class AccountApiTests : IClassFixture<ServerFactory>
{
    private readonly ServerFactory _factory;

    public AccountApiTests(ServerFactory factory) => _factory = factory;

    [Fact]
    public async Task Invalid_pin_answers_400_with_the_validators_field_errors()
    {
        // Only the access token from the login payload is kept; each call builds a new ApiService
        // carrying it.
        var accessToken = (await Login(ServerFactory.AdminPassword)).Payload.AuthResponse.AccessToken;

        var response = await _factory.CreateApiService(accessToken).Post<ChangePasswordPinCommand, ChangePasswordPinResponse>(
            new ManageEndpoints().ChangePasswordPin(),
            new ChangePasswordPinCommand { CurrentPassword = ServerFactory.AdminPassword, PasswordPin = "12a4", ConfirmPasswordPin = "12a4" });

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        // The validation error is matched by property name, so renaming PasswordPin on the command
        // changes the expected name too.
        Assert.Contains(response.ApiErrorResponse!.ValidationErrors!, e => e.Name == nameof(ChangePasswordPinCommand.PasswordPin));
    }

    [Fact]
    public async Task Departments_with_users_need_a_token()
    {
        var endpoint = new DepartmentEndpoints().GetAll(includeUsers: true);
        // CreateApiService without a token sends an anonymous request.
        var anonymous = await _factory.CreateApiService().Get<List<DepartmentResponse>>(endpoint);
        Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
        Assert.Equal(401, anonymous.ApiErrorResponse!.Status);

        var accessToken = (await Login(ServerFactory.AdminPassword)).Payload.AuthResponse.AccessToken;
        var response = await _factory.CreateApiService(accessToken).Get<List<DepartmentResponse>>(endpoint);

        // Assert.Single means the server is expected to hold exactly one department, which lists
        // the administrator among its users.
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

    private Task<ApiResponseWrapper<LoginResponse>> Login(string password) =>
        _factory.CreateApiService().Post<LoginCommand, LoginResponse>(new AccountEndpoints().Login(),
            new LoginCommand { Email = ServerFactory.AdminEmail, Password = password });
}
