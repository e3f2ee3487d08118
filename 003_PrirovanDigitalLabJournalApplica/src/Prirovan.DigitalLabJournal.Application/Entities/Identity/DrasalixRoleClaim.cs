/*
 * Role claim entity of the Identity role claim type, keyed by Guid.
 */
using Microsoft.AspNetCore.Identity;

namespace Prirovan.DigitalLabJournal.Application.Entities.Identity;

public class DrasalixRoleClaim : IdentityRoleClaim<Guid>;
