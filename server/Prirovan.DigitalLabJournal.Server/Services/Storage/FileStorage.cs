using Microsoft.EntityFrameworkCore;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Storage;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.Server.Persistence;

namespace Prirovan.DigitalLabJournal.Server.Services.Storage;

/// <summary>The file storage service of a storage type.</summary>
internal sealed class StorageFactory(IServiceProvider services) : IStorageFactory
{
    public IFileStorageService CreateInstance(StorageTypes storageTypes) => storageTypes switch
    {
        StorageTypes.Azure => ActivatorUtilities.CreateInstance<AzureFileStorageService>(services),
        _ => ActivatorUtilities.CreateInstance<OnPremisesFileStorageService>(services)
    };
}

/// <summary>The file storage service of the stored <see cref="Application.Entities.Settings.FileStorageSettings"/>, on-premises when none is stored.</summary>
internal sealed class StorageProvider(ApplicationDbContext db, IStorageFactory storageFactory) : IStorageProvider
{
    public async Task<IFileStorageService> InvokeInstanceAsync() =>
        storageFactory.CreateInstance((await db.FileStorageSettings.AsNoTracking().FirstOrDefaultAsync())?.StorageType ?? StorageTypes.OnPremises);
}
