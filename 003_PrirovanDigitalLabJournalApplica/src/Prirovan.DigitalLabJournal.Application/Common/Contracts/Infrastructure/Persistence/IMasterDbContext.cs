/*
 * Describes a context limited to the tenant list, with the same Current, Database and
 * SaveChangesAsync members and the same disposable lifetime as IApplicationDbContext.
 */
using Prirovan.DigitalLabJournal.Application.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence
{
    public interface IMasterDbContext : IDisposable
    {
        /// <summary>
        /// This table contains the list of all the tenants.
        /// </summary>
        DbSet<Tenant> Tenants { get; set; }

        DbContext Current { get; }

        DatabaseFacade Database { get; }

        Task<int> SaveChangesAsync(CancellationToken cancellationToken = default(CancellationToken));
    }
}
