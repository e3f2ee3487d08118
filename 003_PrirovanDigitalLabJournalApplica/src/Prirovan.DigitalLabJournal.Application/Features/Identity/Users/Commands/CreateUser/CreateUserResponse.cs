/*
 * Returns the created user's ID together with a success message to the caller.
 */
namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.CreateUser;

public sealed class CreateUserResponse
{
    public string Id { get; set; }
    public string SuccessMessage { get; set; }

    public CreateUserResponse()
    {
    }
}
