/*
 * An empty result type for registration; it carries no data.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.Register;

public sealed class RegisterResponse
{
}
