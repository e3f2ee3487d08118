namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence
{
    /// <summary>
    /// Migration runs from code, so it has to finish before anything queries the migrated
    /// databases.
    /// </summary>
    public interface IDatabaseMigrator
    {
        /// <summary>
        /// Tries migrating the database via code instead of using update-scripts for Application.
        /// </summary>
        /// <remarks>
        /// This instance can only migrate applicationDb, identityDb and MasterDb.
        /// </remarks>
        /// <returns></returns>
        Task TryDatabaseMigration();
    }
}
