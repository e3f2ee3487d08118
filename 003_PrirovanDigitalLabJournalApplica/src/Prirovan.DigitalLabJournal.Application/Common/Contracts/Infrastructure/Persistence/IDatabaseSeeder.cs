namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence
{
    /// <summary>
    /// Separate from IAppSeederService; this one seeds only when Initialize is called.
    /// </summary>
    public interface IDatabaseSeeder
    {
        /// <summary>
        /// Initializes the database seeding on request.
        /// </summary>
        /// <returns></returns>
        Task Initialize();
    }
}
