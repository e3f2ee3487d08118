/*
 * Creates a user account from an admin-supplied request handled through MediatR. The command
 * record carries the form data and maps itself to a DrasalixUser entity. The handler can replace
 * the password with a generated one, then attaches roles and creates the user through the
 * application user manager. After creation it either sends an activation email or marks the email
 * as confirmed, and then stores hashes of the PIN and pattern. If creation or the PIN/pattern save
 * fails, the handler returns an error result with status 500 rather than throwing; on success it
 * returns the new id and a localized message.
 */
using System.Net;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;
using Prirovan.DigitalLabJournal.Application.Services;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.CreateUser;

public sealed record CreateUserCommand : IRequest<Result<CreateUserResponse>>
{
    public string UserName { get; set; }
    public string Email { get; set; }
    public string Password { get; set; }
    public string ConfirmPassword { get; set; }
    public string PasswordPin { get; set; }
    public string ConfirmPasswordPin { get; set; }
    public string PasswordPattern { get; set; }
    public string ConfirmPasswordPattern { get; set; }
    public string AvatarUri { get; set; }
    public string Name { get; set; }
    public string Surname { get; set; }
    public string PhoneNumber { get; set; }
    public int NumberOfAttachments { get; set; }
    public bool IsAvatarAdded { get; set; }
    public bool SetRandomPassword { get; set; } = true;
    public bool MustSendActivationEmail { get; set; } = true;
    public bool IsSuperAdmin { get; set; }
    public bool IsSuspended { get; set; }
    public bool IsStatic { get; set; }
    public bool RequiredChangePassword { get; set; } = true;
    public Guid? DepartmentId { get; set; }
    public IReadOnlyList<string> AssignedRoleIds { get; set; }
    public IReadOnlyList<string> AttachmentUris { get; set; } = [];

    /// <summary>
    /// The user name is taken from Email, not from UserName, and the password, PIN and pattern
    /// fields are not copied here. Each attachment's FileName is the text after the last "/", so
    /// "files/a/report.pdf" gives "report.pdf", and a URI without "/" keeps the whole string.
    /// AttachmentUris defaults to an empty list, which yields no attachments.
    /// </summary>
    public DrasalixUser MapToEntity()
    {
        return new DrasalixUser
        {
            UserName = Email,
            Email = Email,
            AvatarUri = AvatarUri,
            Name = Name,
            Surname = Surname,
            PhoneNumber = PhoneNumber,
            IsSuperAdmin = IsSuperAdmin,
            IsSuspended = IsSuspended,
            IsStatic = IsStatic,
            RequiredChangePassword = RequiredChangePassword,
            DepartmentId = DepartmentId,
            UserAttachments = AttachmentUris.Select(fileUri => new DrasalixUserAttachment
            {
                FileName = fileUri.Split("/").Last(),
                FileUri = fileUri,
            }).ToList()
        };
    }
}

internal sealed class CreateUserCommandHandler : IRequestHandler<CreateUserCommand, Result<CreateUserResponse>>
{
    private readonly ApplicationUserManager _userManager;
    private readonly ApplicationRoleManager _roleManager;
    private readonly IStringLocalizer<CreateUserCommandHandler> _localizer;
    private readonly PasswordGeneratorService _passwordGenerator;

    public CreateUserCommandHandler(
        ApplicationUserManager userManager,
        ApplicationRoleManager roleManager,
        IStringLocalizer<CreateUserCommandHandler> localizer,
        PasswordGeneratorService passwordGenerator)
    {
        _userManager = userManager;
        _roleManager = roleManager;
        _localizer = localizer;
        _passwordGenerator = passwordGenerator;
    }

    public async Task<Result<CreateUserResponse>> Handle(CreateUserCommand request, CancellationToken cancellationToken)
    {
        var user = request.MapToEntity();

        // This runs before CreateAsync and before the activation email, so both use the same
        // generated value. Because the flag defaults to true, a caller-supplied password is
        // replaced unless the caller clears the flag.
        if (request.SetRandomPassword)
        {
            request.Password = _passwordGenerator.GenerateRandomPassword();
        }

        // The requested roles are applied to the entity before CreateAsync is called.
        await AssignRolesToUser(request.AssignedRoleIds, user);

        var userCreatedResult = await _userManager.CreateAsync(user, request.Password);
        if (!userCreatedResult.Succeeded)
        {
            return Result<CreateUserResponse>.Response.AddErrors(
                userCreatedResult.Errors.ToApplicationResult(),
                HttpStatusCode.InternalServerError);
        }
        // The activation email receives the plain password used at creation. When no email is
        // sent, the email is marked confirmed and the user is saved again.
        if (request.MustSendActivationEmail)
        {
            await _userManager.SendActivationEmailForAdminCreatedUserAsync(user, request.Password);
        }
        else
        {
            user.EmailConfirmed = true;
            await _userManager.UpdateAsync(user);
        }

        // Hashing happens after CreateAsync, so it works on the user as created.
        user.PasswordPinHash = _userManager.GetHashedPassword(user, request.PasswordPin);
        user.PasswordPatternHash = _userManager.GetHashedPassword(user, request.PasswordPattern);

        // A further save runs only when at least one hash is non-blank. For example, a PIN with an
        // empty pattern still causes one update.
        if (
            !string.IsNullOrWhiteSpace(user.PasswordPinHash)
            || !string.IsNullOrWhiteSpace(user.PasswordPatternHash)
        )
        {
            var updatePinOrPatternResult = await _userManager.UpdateAsync(user);
            if (!updatePinOrPatternResult.Succeeded)
            {
                return Result<CreateUserResponse>.Response.AddErrors(
                    updatePinOrPatternResult.Errors.ToApplicationResult(),
                    HttpStatusCode.InternalServerError);
            }
        }

        var response = new CreateUserResponse
        {
            Id = user.Id.ToString(),
            SuccessMessage = _localizer["User has been created successfully."]
        };

        return Result<CreateUserResponse>.Response.Ok(response);
    }

    /// <summary>
    /// Loads the ids of roles flagged IsDefault as strings. It passes them, together with the
    /// requested ids, to the user manager, which sets the roles on the entity.
    /// </summary>
    private async Task AssignRolesToUser(IReadOnlyList<string> assignedRoleIds, DrasalixUser user)
    {
        var assignableRoles = await _roleManager.Roles
            .Where(r => r.IsDefault)
            .Select(r => r.Id.ToString())
            .ToListAsync();

        _userManager.AssignRolesToUser(assignedRoleIds, user, assignableRoles);
    }
}
