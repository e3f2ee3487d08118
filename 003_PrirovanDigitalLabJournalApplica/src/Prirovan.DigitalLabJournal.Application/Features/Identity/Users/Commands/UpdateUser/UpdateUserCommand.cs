/*
 * Carries one user's edits as a MediatR request answered with a Result wrapping a string. Its
 * first thirteen fields match GetUserForEditResponse by name and type. It adds role and attachment
 * ID lists and three credential kinds: password, PIN and pattern. Each kind has an on or off flag,
 * a value and a confirmation value.
 */
using MediatR;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.UpdateUser;

public sealed record UpdateUserCommand : IRequest<Result<string>>
{
    public string? Id { get; set; }
    public string? Email { get; set; }
    public string? Name { get; set; }
    public string? Surname { get; set; }
    public string? PhoneNumber { get; set; }
    public string? AvatarUri { get; set; }
    public bool IsAvatarAdded { get; set; }
    public bool IsSuperAdmin { get; set; }
    public bool IsSuspended { get; set; }
    public bool MustSendActivationEmail { get; set; }
    public int NumberOfAttachments { get; set; }
    /// <summary>
    /// Matches the stamp exposed by GetUserForEditResponse, so the value loaded with the user can
    /// come back with the edit.
    /// </summary>
    public string? ConcurrencyStamp { get; set; }
    public Guid? DepartmentId { get; set; }
    public IReadOnlyList<string>? AssignedRoleIds { get; set; }
    public IReadOnlyList<string>? AttachmentIds { get; set; }
    public bool SetPassword { get; set; }
    public bool SetRandomPassword { get; set; }
    public string? Password { get; set; }
    public string? ConfirmPassword { get; set; }
    public bool SetPasswordPin { get; set; }
    public string? PasswordPin { get; set; }
    public string? ConfirmPasswordPin { get; set; }
    public bool SetPasswordPattern { get; set; }
    public string? PasswordPattern { get; set; }
    public string? ConfirmPasswordPattern { get; set; }
}
