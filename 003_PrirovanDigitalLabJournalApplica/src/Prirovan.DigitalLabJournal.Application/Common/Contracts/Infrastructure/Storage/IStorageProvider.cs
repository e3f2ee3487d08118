namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Storage
{
    /// <summary>
    /// Asynchronous because the storage choice depends on database configuration.
    /// </summary>
    public interface IStorageProvider
    {
        /// <summary>
        /// Invokes the instance of the file storage provider.
        /// </summary>
        /// <returns></returns>
        Task<IFileStorageService> InvokeInstanceAsync();
    }
}
