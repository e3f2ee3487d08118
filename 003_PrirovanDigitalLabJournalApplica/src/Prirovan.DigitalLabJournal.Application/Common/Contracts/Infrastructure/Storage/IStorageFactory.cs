using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Storage
{
    /// <summary>
    /// Maps a StorageTypes value to the matching IFileStorageService implementation.
    /// </summary>
    public interface IStorageFactory
    {
        /// <summary>
        /// This will create the instance of the needed storage provider.
        /// </summary>
        /// <param name="storageTypes"></param>
        /// <returns></returns>
        IFileStorageService CreateInstance(StorageTypes storageTypes);
    }
}
