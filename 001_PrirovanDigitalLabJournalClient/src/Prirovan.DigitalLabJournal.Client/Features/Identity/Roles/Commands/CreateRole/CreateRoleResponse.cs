/*
 * Returns only a success message after a role is created.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Commands.CreateRole;

public sealed class CreateRoleResponse
{
    public string SuccessMessage { get; set; }
}
