namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure
{
    /// <summary>
    /// SeedHostApp reports whether seeding finished through its result;
    /// CheckAndSeedCurrentPermissions gives the caller no such signal.
    /// </summary>
    public interface IAppSeederService
    {
        /// <summary>
        /// This is just to init seed the whole host app.
        /// </summary>
        /// <returns>A value indicating whether the seeding attempt is done or not</returns>
        Task<bool> SeedHostApp();

        /// <summary>
        /// This is to check whether there is any newly added built-in permission.
        /// </summary>
        /// <returns></returns>
        Task CheckAndSeedCurrentPermissions();
    }
}
