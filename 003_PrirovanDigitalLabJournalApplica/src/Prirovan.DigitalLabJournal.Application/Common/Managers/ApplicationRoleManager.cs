/*
 * Role manager for DrasalixRole that passes its store, validators, key normalizer, error describer
 * and logger straight to the Identity RoleManager base and adds no behavior of its own.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;

namespace Prirovan.DigitalLabJournal.Application.Common.Managers;

public sealed class ApplicationRoleManager : RoleManager<DrasalixRole>
{
    public ApplicationRoleManager(
        IRoleStore<DrasalixRole> store,
        IEnumerable<IRoleValidator<DrasalixRole>> roleValidators,
        ILookupNormalizer keyNormalizer,
        IdentityErrorDescriber errors,
        ILogger<RoleManager<DrasalixRole>> logger)
        : base(store, roleValidators, keyNormalizer, errors, logger)
    {
    }
}
