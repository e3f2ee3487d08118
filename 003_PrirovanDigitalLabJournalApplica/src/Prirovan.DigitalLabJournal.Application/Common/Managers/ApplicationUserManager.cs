/*
 * Extends Identity's UserManager for DrasalixUser with the steps user administration needs:
 * hashing an optional password, attaching role links, syncing "permissions" claims with a set of
 * permission ids, and mailing reset codes and activation links. Identity tokens from the base
 * class are UTF-8 encoded, then Base64Url encoded so they can travel in URLs and mail text. Mail
 * goes through IEmailService with the default template. The activation link's origin is taken from
 * the current HTTP request.
 */
using System.Security.Claims;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Prirovan.DigitalLabJournal.Application.Common.Contracts;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence;
using Prirovan.DigitalLabJournal.Application.Common.Models.Email;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;

namespace Prirovan.DigitalLabJournal.Application.Common.Managers;

public sealed class ApplicationUserManager : UserManager<DrasalixUser>
{
    /// <summary>
    /// Each permission a user holds directly is stored as one claim of this type whose value is the
    /// permission name. The sync below only touches claims of this type.
    /// </summary>
    public const string PermissionsClaimType = "permissions";

    private readonly IEmailService _emailService;
    private readonly IApplicationDbContext _dbContext;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public ApplicationUserManager(
        IUserStore<DrasalixUser> store,
        IOptions<IdentityOptions> optionsAccessor,
        IPasswordHasher<DrasalixUser> passwordHasher,
        IEnumerable<IUserValidator<DrasalixUser>> userValidators,
        IEnumerable<IPasswordValidator<DrasalixUser>> passwordValidators,
        ILookupNormalizer keyNormalizer,
        IdentityErrorDescriber errors,
        IServiceProvider services,
        ILogger<UserManager<DrasalixUser>> logger,
        IEmailService emailService,
        IApplicationDbContext dbContext,
        IHttpContextAccessor httpContextAccessor)
        : base(store, optionsAccessor, passwordHasher, userValidators, passwordValidators, keyNormalizer, errors, services, logger)
    {
        _emailService = emailService;
        _dbContext = dbContext;
        _httpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    /// Blank or null input gives null instead of a hash, so a caller can tell "no password given"
    /// apart from a hashed one.
    /// </summary>
    public string? GetHashedPassword(DrasalixUser user, string? password) =>
        string.IsNullOrWhiteSpace(password) ? null : PasswordHasher.HashPassword(user, password);

    public void AssignRolesToUser(IReadOnlyList<string>? assignedRoleIds, DrasalixUser user, IReadOnlyList<string> defaultRoleIds)
    {
        // Merges assigned and default ids and drops duplicate strings, so an id in both lists adds
        // a single link. Guid.Parse throws FormatException on a non-GUID id. The links are only
        // added to the user's collection; nothing is saved here.
        foreach (var roleId in (assignedRoleIds ?? []).Concat(defaultRoleIds).Distinct())
        {
            user.UserRoles.Add(new DrasalixUserRole { UserId = user.Id, RoleId = Guid.Parse(roleId) });
        }
    }

    public async Task AddOrRemovePermissionsForUserAsync(IReadOnlyList<Guid> permissionIds, DrasalixUser user)
    {
        // Resolves the requested ids to permission names. Ids with no matching row simply drop
        // out, and an empty list yields no names.
        var permissionNames = await _dbContext.ApplicationPermissions
            .Where(p => permissionIds.Contains(p.Id))
            .Select(p => p.Name)
            .ToListAsync();

        // Computes the difference against the user's current permission claims. For example,
        // current {A, B} and requested {B, C} removes A, adds C and leaves B alone. An empty
        // request removes every permission claim. Claims of other types are never touched.
        var permissionClaims = (await GetClaimsAsync(user)).Where(c => c.Type == PermissionsClaimType).ToList();

        await RemoveClaimsAsync(user, permissionClaims.Where(c => !permissionNames.Contains(c.Value)));
        await AddClaimsAsync(user, permissionNames
            .Except(permissionClaims.Select(c => c.Value))
            .Select(name => new Claim(PermissionsClaimType, name)));
    }

    public async Task<string> SendResetPasswordAsync(DrasalixUser user)
    {
        // The returned code is the same encoded string that is mailed, not the raw token. It has
        // to be Base64Url-decoded back to the token before Identity can verify it.
        var code = WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(await GeneratePasswordResetTokenAsync(user)));

        await SendEmailAsync(user, "Reset your password", $"Use this code to reset your password: {code}");

        return code;
    }

    public async Task SendActivationEmailForAdminCreatedUserAsync(DrasalixUser user, string password)
    {
        var code = WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(await GenerateEmailConfirmationTokenAsync(user)));
        // The link carries only the encoded confirmation token and the user name. The password
        // appears only in the mail body.
        var link = QueryHelpers.AddQueryString($"{GetClientBaseUrl()}account/ConfirmEmail", new Dictionary<string, string?>
        {
            ["code"] = code,
            ["username"] = user.UserName
        });

        await SendEmailAsync(user, "Activate your account",
            $"An account has been created for you. Please activate it: {link}\r\nThen sign in with this password: {password}");
    }

    private string GetClientBaseUrl()
    {
        var request = _httpContextAccessor.HttpContext?.Request;
        return request is null ? "/" : $"{request.Scheme}://{request.Host}{request.PathBase}/";
    }

    /// <summary>
    /// Assumes the user has an email. The bool from the email service is not looked at by the
    /// callers shown here.
    /// </summary>
    private Task<bool> SendEmailAsync(DrasalixUser user, string subject, string messageBody) =>
        _emailService.SendEmailAsync(
            new DefaultTemplateEmailModel { Subject = subject, MessageBody = messageBody },
            [new EmailAddress { Address = user.Email! }]);
}
