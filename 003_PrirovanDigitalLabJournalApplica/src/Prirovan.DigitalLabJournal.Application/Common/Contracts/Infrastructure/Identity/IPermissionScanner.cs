namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Identity
{
    /// <summary>
    /// Only permissions not yet stored are added, so repeated runs create no duplicates.
    /// </summary>
    public interface IPermissionScanner
    {
        /// <summary>
        /// This will scan through all the builtin-permissions and check whether they are already stored
        /// or not.
        /// If not, it will be stored.
        /// </summary>
        /// <returns></returns>
        Task ScanAndSeedBuiltInPermissions();
    }
}
