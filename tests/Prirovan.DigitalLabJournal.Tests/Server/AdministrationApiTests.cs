/*
 * Integration tests that drive the in-memory server through the client's ApiService and
 * CrossCutting endpoint URL builders. They cover role editing against the permission tree, token
 * lifetime settings, switching file storage between Azurite-backed Azure and on-premises, a
 * created user's activation and permissions, and the UsersClient consumer. Concurrency stamps are
 * threaded through every update, and a reused stamp is expected to answer 400. Classes that change
 * server-wide state, such as default roles or storage type, use their own fixture or server.
 * AdministrationLogin supplies the login helpers and reads the "permissions" claims out of issued
 * tokens.
 */
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.WebUtilities;
using Prirovan.DigitalLabJournal.Application.Enums;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.ConfirmEmail;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;
using Prirovan.DigitalLabJournal.Application.Features.AppSettings.Commands.UpdateSettings.UpdateFileStorageSettings;
using Prirovan.DigitalLabJournal.Application.Features.AppSettings.Commands.UpdateSettings.UpdateTokenSettings;
using Prirovan.DigitalLabJournal.Application.Features.AppSettings.Queries.GetSettings.GetFileStorageSettings;
using Prirovan.DigitalLabJournal.Application.Features.AppSettings.Queries.GetSettings.GetTokenSettings;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Permissions.Queries.GetPermissions;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Commands.CreateRole;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Commands.UpdateRole;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Queries.GetRoleForEdit;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Queries.GetRolePermissions;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Queries.GetRoles;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.CreateUser;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.GrantOrRevokeUserPermissions;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.UpdateUser;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUserForEdit;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUserPermissions;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUsers;
using Prirovan.DigitalLabJournal.Client.Consumers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Services;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Tests.Server;

// Roles, permissions and settings through the client's transport and URLs, as an administrator.
public sealed class AdministrationApiTests : IClassFixture<ServerFactory>
{
    private readonly ServerFactory _factory;
    /// <summary>
    /// Builds role URLs only; it holds no state.
    /// </summary>
    private readonly RoleEndpoints _roles = new();

    public AdministrationApiTests(ServerFactory factory) => _factory = factory;

    [Fact]
    public async Task Roles_are_listed_added_and_edited_with_permissions_from_the_tree()
    {
        var api = await _factory.LoginAsAdmin();
        // Top-level nodes of the tree each carry their child permissions. The lookups below pick
        // the Journals node and its View child by name.
        var tree = (await api.Get<GetPermissionsResponse>(new PermissionEndpoints().GetPermissions(null, false))).Payload.Permissions;
        var journals = Assert.Single(tree, p => p.Name == "Permissions.Journals");
        var journalsView = Assert.Single(journals.Permissions, p => p.Name == "Permissions.Journals.View");

        // A role with one child permission, and one with none, must both be accepted.
        Assert.True((await api.Post<CreateRoleCommand, CreateRoleResponse>(_roles.CreateRole(),
            new CreateRoleCommand { Name = "Reader", SelectedPermissionIds = [journalsView.Id] })).IsSuccessStatusCode);
        Assert.True((await api.Post<CreateRoleCommand, CreateRoleResponse>(_roles.CreateRole(), new CreateRoleCommand { Name = "Guest" })).IsSuccessStatusCode);
        var roles = (await api.Get<GetRolesResponse>(_roles.GetRoles())).Payload.Roles;
        // Superset allows roles seeded or added elsewhere besides these three.
        Assert.Superset(new HashSet<string?> { "Administrator", "Reader", "Guest" }, roles.Select(r => r.Name).ToHashSet());

        var reader = roles.Single(r => r.Name == "Reader");
        var role = (await api.Get<GetRoleForEditResponse>(_roles.GetRole(reader.Id))).Payload;
        // Renames the role, marks it default, and selects the Journals parent plus all of its
        // children, using the stamp just read.
        var update = new UpdateRoleCommand
        {
            Id = role.Id, Name = "Journal reader", IsDefault = true, ConcurrencyStamp = role.ConcurrencyStamp,
            SelectedPermissionIds = [journals.Id, .. journals.Permissions.Select(p => p.Id)]
        };
        Assert.True((await api.Put<UpdateRoleCommand, string>(_roles.UpdateRole(role.Id), update)).IsSuccessStatusCode);

        var edited = (await api.Get<GetRoleForEditResponse>(_roles.GetRole(reader.Id))).Payload;
        Assert.Equal(("Journal reader", true), (edited.Name, edited.IsDefault));
        var permissions = (await api.Get<GetRolePermissionsResponse>(_roles.GetRolePermissions(reader.Id, null, false))).Payload;
        // The children plus the parent. For example, a parent with 3 children gives 4 selected.
        // Requested holds the whole top-level tree.
        Assert.Equal(journals.Permissions.Count + 1, permissions.SelectedPermissions.Count);
        Assert.Equal(tree.Count, permissions.RequestedPermissions.Count);

        // The first update changed the stamp, so resending the same command with the old stamp is
        // refused with 400.
        var stale = await api.Put<UpdateRoleCommand, string>(_roles.UpdateRole(role.Id), update with { Name = "Stale" });
        Assert.Equal(HttpStatusCode.BadRequest, stale.StatusCode);
        // An empty name is refused with a validation error keyed "Name".
        var nameless = await api.Post<CreateRoleCommand, CreateRoleResponse>(_roles.CreateRole(), new CreateRoleCommand { Name = "" });
        Assert.Contains(nameless.ApiErrorResponse!.ValidationErrors!, e => e.Name == nameof(CreateRoleCommand.Name));
    }

    [Fact]
    public async Task Token_settings_set_the_lifetime_of_new_tokens()
    {
        var api = await _factory.LoginAsAdmin();
        var endpoints = new AppSettingsEndpoints();
        var settings = (await api.Get<GetTokenSettingsForEditResponse>(endpoints.GetTokenSettings())).Payload;

        var update = new UpdateTokenSettingsCommand
        {
            Id = settings.Id, ConcurrencyStamp = settings.ConcurrencyStamp,
            AccessTokenTimeSpan = 90, AccessTokenUoT = 1, RefreshTokenTimeSpan = 2 * 24 * 60, RefreshTokenUoT = 2
        };
        var updated = await api.Put<UpdateTokenSettingsCommand, UpdateTokenSettingsResponse>(endpoints.UpdateTokenSettings(), update);
        Assert.True(updated.IsSuccessStatusCode);
        var read = (await api.Get<GetTokenSettingsForEditResponse>(endpoints.GetTokenSettings())).Payload;
        Assert.Equal((90d, 1), (read.AccessTokenTimeSpan, read.AccessTokenUoT));

        // A fresh login after the update, so the token is issued under the new settings.
        var token = (await _factory.LoginResponse(ServerFactory.AdminEmail, ServerFactory.AdminPassword)).AuthResponse.AccessToken;
        var claims = ServerFactory.ReadTokenPayload(token);
        // exp minus iat is in seconds: 90 × 60 = 5400.
        Assert.Equal(90 * 60, claims.GetProperty("exp").GetInt64() - claims.GetProperty("iat").GetInt64());

        // The stamp was consumed by the first update, so reuse answers 400.
        var stale = await api.Put<UpdateTokenSettingsCommand, UpdateTokenSettingsResponse>(endpoints.UpdateTokenSettings(), update);
        Assert.Equal(HttpStatusCode.BadRequest, stale.StatusCode);
    }
}

// The stored file storage setting decides where uploads land, so the file storage gets a server of its own.
public sealed class FileStorageApiTests(Azurite azurite) : IClassFixture<Azurite>
{
    [Fact]
    public async Task Uploads_land_in_the_storage_that_the_settings_name()
    {
        // A server of its own pointed at Azurite, disposed at the end, so changing the storage
        // type cannot affect other fixtures.
        await using var factory = new ServerFactory { AzureConnectionString = azurite.ConnectionString };
        var api = await factory.LoginAsAdmin();
        var endpoints = new AppSettingsEndpoints();
        var settings = (await api.Get<GetFileStorageSettingsForEditResponse>(endpoints.GetFileStorageSettings())).Payload;

        var update = new UpdateFileStorageSettingsCommand { Id = settings.Id, ConcurrencyStamp = settings.ConcurrencyStamp, StorageType = StorageTypes.Azure };
        var updated = await api.Put<UpdateFileStorageSettingsCommand, UpdateFileStorageSettingsResponse>(endpoints.UpdateFileStorageSettings(), update);
        Assert.True(updated.IsSuccessStatusCode);
        Assert.Equal(StorageTypes.Azure, (await api.Get<GetFileStorageSettingsForEditResponse>(endpoints.GetFileStorageSettings())).Payload.StorageType);
        // After switching to Azure, the returned URL lies under Azurite's blob endpoint, and
        // downloading it gives back the same three bytes.
        var blob = await Upload(api);
        Assert.StartsWith(azurite.BlobEndpoint, blob);
        Assert.Equal([1, 2, 3], await new HttpClient().GetByteArrayAsync(blob));

        // Uses the stamp from the successful update's response, so the refusal comes from the
        // StorageType validation and not from a stale stamp.
        var unknown = await api.Put<UpdateFileStorageSettingsCommand, UpdateFileStorageSettingsResponse>(endpoints.UpdateFileStorageSettings(),
            update with { ConcurrencyStamp = updated.Payload.ConcurrencyStamp, StorageType = (StorageTypes)2 });
        Assert.Contains(unknown.ApiErrorResponse!.ValidationErrors!, e => e.Name == nameof(UpdateFileStorageSettingsCommand.StorageType));

        // Switches back to on-premises; the response of this call is not checked.
        await api.Put<UpdateFileStorageSettingsCommand, UpdateFileStorageSettingsResponse>(endpoints.UpdateFileStorageSettings(),
            update with { ConcurrencyStamp = updated.Payload.ConcurrencyStamp, StorageType = StorageTypes.OnPremises });
        var local = await Upload(api);
        // The part after "/uploads/" is the stored file's relative name, and it must exist in the
        // server's files directory under "uploads".
        Assert.True(File.Exists(Path.Combine(factory.FilesDirectory, "uploads", local.Split("/uploads/")[1])));
    }

    private static async Task<string> Upload(ApiService api)
    {
        // The field name "File" matches what the upload endpoint reads from the form.
        var content = new MultipartFormDataContent { { new ByteArrayContent([1, 2, 3]), "File", "avatar.png" } };
        var uploaded = await api.PostFormData<MultipartFormDataContent, FileMetaData>(new FileUploadEndpoints().UploadFile(), content);
        Assert.Equal(HttpStatusCode.Created, uploaded.StatusCode);
        return uploaded.Payload.FileUri;
    }
}

// Users are made with the roles marked as default, so they get a server of their own.
public sealed class UserAdministrationApiTests : IClassFixture<ServerFactory>
{
    private readonly ServerFactory _factory;
    private readonly RoleEndpoints _roles = new();
    private readonly UserEndpoints _users = new();

    public UserAdministrationApiTests(ServerFactory factory) => _factory = factory;

    [Fact]
    public async Task A_created_user_signs_in_after_activation_with_only_its_permissions()
    {
        var api = await _factory.LoginAsAdmin();
        // Flattens the tree's children into a name-to-id map. ToDictionary would throw on a
        // repeated name.
        var permissions = (await api.Get<GetPermissionsResponse>(new PermissionEndpoints().GetPermissions(null, false))).Payload.Permissions
            .SelectMany(p => p.Permissions).ToDictionary(p => p.Name, p => p.Id);
        await api.Post<CreateRoleCommand, CreateRoleResponse>(_roles.CreateRole(),
            new CreateRoleCommand { Name = "Viewer", SelectedPermissionIds = [permissions["Permissions.Journals.View"]] });
        var viewer = (await api.Get<GetRolesResponse>(_roles.GetRoles())).Payload.Roles.Single(r => r.Name == "Viewer");

        // A fresh address each run, so reruns against a shared fixture do not collide with
        // existing users.
        var email = $"lab-{Guid.NewGuid():N}@digitallabjournal.local";
        // An explicit password and PIN are set instead of a random one, and only the Viewer role
        // is assigned.
        var created = await api.Post<CreateUserCommand, CreateUserResponse>(_users.CreateUser(), new CreateUserCommand
        {
            Email = email, Name = "Lab", Surname = "Assistant", SetRandomPassword = false, Password = "Assist123!", ConfirmPassword = "Assist123!",
            PasswordPin = "2468", ConfirmPasswordPin = "2468", AssignedRoleIds = [viewer.Id]
        });
        Assert.True(created.IsSuccessStatusCode);

        var account = new AccountEndpoints();
        // A PIN login before the email is confirmed is refused with exactly one validation error,
        // keyed "Email".
        var refused = await _factory.CreateApiService().Post<LoginCommand, LoginResponse>(account.Login(),
            new LoginCommand { Email = email, Password = "2468", LoginType = LoginType.LoginByPin });
        Assert.Equal(nameof(LoginCommand.Email), Assert.Single(refused.ApiErrorResponse!.ValidationErrors!).Name);
        var mail = _factory.ReadMail(email);
        // Captures the query string after "account/ConfirmEmail" up to the first whitespace. The
        // link must carry no password, while the mail body does contain it.
        var link = QueryHelpers.ParseQuery(Regex.Match(mail, @"account/ConfirmEmail(\?\S+)").Groups[1].Value);
        Assert.False(link.ContainsKey("password"));
        Assert.Contains("Assist123!", mail);
        // Confirms anonymously with the user name and code taken from the link.
        var confirmed = await _factory.CreateApiService().Post<ConfirmEmailCommand, string>(account.ConfirmEmail(),
            new ConfirmEmailCommand { UserName = link["username"]!, Code = link["code"]! });
        Assert.True(confirmed.IsSuccessStatusCode);

        // After activation the token carries only the Viewer role's permission. This fixture's
        // server has no other default role adding more.
        Assert.Equal(["Permissions.Journals.View"], await _factory.PermissionsOf(email, "2468", LoginType.LoginByPin));
        var user = await _factory.Login(email, "Assist123!");
        // Journals.View alone allows the journal list but not roles or row reads. The random row
        // ids still get 403, not 404.
        Assert.True((await user.Get<object>(new JournalEndpoints().GetAll(null, null, null))).IsSuccessStatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await user.Get<GetRolesResponse>(_roles.GetRoles())).StatusCode);
        var rows = new JournalRowEndpoints();
        Assert.Equal(HttpStatusCode.Forbidden, (await user.Get<object>(rows.GetLastInsertedRow(Guid.NewGuid(), Guid.NewGuid()))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await user.Get<object>(rows.Get(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid()))).StatusCode);

        var userId = created.Payload.Id;
        // Grants Groups.View directly to the user. The token then holds both the direct and the
        // role permission, sorted by PermissionsOf.
        var grant = new GrantOrRevokeUserPermissionsCommand { SelectedPermissionIds = [permissions["Permissions.Groups.View"]] };
        Assert.True((await api.Put<GrantOrRevokeUserPermissionsCommand, string>(_users.GrantOrRevokeUserPermissions(userId), grant)).IsSuccessStatusCode);
        Assert.Equal(["Permissions.Groups.View", "Permissions.Journals.View"], await _factory.PermissionsOf(email, "Assist123!"));
        // An empty list removes the user's direct permissions only; the role's permission stays.
        var revoke = new GrantOrRevokeUserPermissionsCommand { SelectedPermissionIds = [] };
        Assert.True((await api.Put<GrantOrRevokeUserPermissionsCommand, string>(_users.GrantOrRevokeUserPermissions(userId), revoke)).IsSuccessStatusCode);
        Assert.Equal(["Permissions.Journals.View"], await _factory.PermissionsOf(email, "Assist123!"));

        var forEdit = (await api.Get<GetUserForEditResponse>(_users.GetUser(userId))).Payload;
        // Clears all roles and sets a new password. Afterwards the token holds no permissions at
        // all.
        var update = new UpdateUserCommand
        {
            Id = userId, Email = email, Name = forEdit.Name, Surname = forEdit.Surname, ConcurrencyStamp = forEdit.ConcurrencyStamp, AssignedRoleIds = [],
            SetPassword = true, Password = "Senior123!", ConfirmPassword = "Senior123!"
        };
        Assert.True((await api.Put<UpdateUserCommand, string>(_users.UpdateUser(userId), update)).IsSuccessStatusCode);
        Assert.Empty(await _factory.PermissionsOf(email, "Senior123!"));
        // The update changed the stamp, so it is read again before sending a weak password. The
        // refused update leaves the new password and the empty permissions in place.
        var stamp = (await api.Get<GetUserForEditResponse>(_users.GetUser(userId))).Payload.ConcurrencyStamp;
        var weak = update with { ConcurrencyStamp = stamp, Password = "simple", ConfirmPassword = "simple" };
        Assert.False((await api.Put<UpdateUserCommand, string>(_users.UpdateUser(userId), weak)).IsSuccessStatusCode);
        Assert.Empty(await _factory.PermissionsOf(email, "Senior123!"));

        // The administrator's email is taken, so creation fails with a validation error named
        // "DuplicateUserName".
        var taken = await api.Post<CreateUserCommand, CreateUserResponse>(_users.CreateUser(),
            new CreateUserCommand { Email = ServerFactory.AdminEmail, Name = "Second", Surname = "Admin", MustSendActivationEmail = false });
        Assert.Contains(taken.ApiErrorResponse!.ValidationErrors!, e => e.Name == "DuplicateUserName");
    }

    [Fact]
    public async Task The_client_users_consumer_lists_creates_edits_grants_and_deletes()
    {
        // The client's consumer over the admin's ApiService and the same user URL builders.
        var users = new UsersClient(await _factory.LoginAsAdmin(), _users);
        var email = $"consumer-{Guid.NewGuid():N}@digitallabjournal.local";
        var created = await users.CreateUser(new CreateUserCommand { Email = email, Name = "Con", Surname = "Sumer", AssignedRoleIds = [] });
        Assert.True(created.IsSuccessStatusCode);
        Assert.Contains((await users.GetUsers()).Payload, u => u.Email == email);

        // Maps the edit payload back into an update command, so only the name differs in the sent
        // update.
        var command = new Client.Mapper.UsersMapper().Map((await users.GetUser(created.Payload.Id)).Payload);
        Assert.True((await users.UpdateUser(command with { Name = "Renamed" })).IsSuccessStatusCode);
        Assert.Equal("Renamed", (await users.GetUser(created.Payload.Id)).Payload.Name);

        var tree = (await users.GetUserPermissions(new() { UserId = created.Payload.Id })).Payload.RequestedPermissions;
        // Grants the first node of the user's permission tree; exactly one must then be selected.
        var grant = new GrantOrRevokeUserPermissionsCommand { UserId = created.Payload.Id, SelectedPermissionIds = [tree[0].Id] };
        Assert.True((await users.GrantOrRevokeUserPermissions(grant)).IsSuccessStatusCode);
        Assert.Single((await users.GetUserPermissions(new() { UserId = created.Payload.Id })).Payload.SelectedPermissions);

        // After deletion the user must no longer be listed.
        Assert.True((await users.DeleteUser(created.Payload.Id)).IsSuccessStatusCode);
        Assert.DoesNotContain((await users.GetUsers()).Payload, u => u.Email == email);
    }
}

internal static class AdministrationLogin
{
    /// <summary>
    /// Logs in through the anonymous API and returns the login payload. The login type defaults to
    /// password.
    /// </summary>
    public static async Task<LoginResponse> LoginResponse(this ServerFactory factory, string email, string password, LoginType loginType = LoginType.LoginByPassword) =>
        (await factory.CreateApiService().Post<LoginCommand, LoginResponse>(new AccountEndpoints().Login(),
            new LoginCommand { Email = email, Password = password, LoginType = loginType })).Payload;

    /// <summary>
    /// Returns an ApiService created with the new access token, so its calls run as that user.
    /// </summary>
    public static async Task<ApiService> Login(this ServerFactory factory, string email, string password) =>
        factory.CreateApiService((await factory.LoginResponse(email, password)).AuthResponse.AccessToken);

    public static Task<ApiService> LoginAsAdmin(this ServerFactory factory) => factory.Login(ServerFactory.AdminEmail, ServerFactory.AdminPassword);

    public static async Task<string[]> PermissionsOf(this ServerFactory factory, string email, string password, LoginType loginType = LoginType.LoginByPassword)
    {
        // Decodes the token payload. No "permissions" claim gives an empty array, a single claim
        // appears in JSON as a string, and several appear as an array, which is sorted so
        // assertions do not depend on claim order.
        var claims = ServerFactory.ReadTokenPayload((await factory.LoginResponse(email, password, loginType)).AuthResponse.AccessToken);
        return !claims.TryGetProperty("permissions", out var permissions) ? []
            : permissions.ValueKind == System.Text.Json.JsonValueKind.String ? [permissions.GetString()!]
            : permissions.EnumerateArray().Select(p => p.GetString()!).Order().ToArray();
    }
}
