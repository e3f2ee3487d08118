/*
 * Carries the localized success message after a role is created.
 */
namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Commands.CreateRole;

public sealed class CreateRoleResponse
{
    public string SuccessMessage { get; set; } = string.Empty;
}
