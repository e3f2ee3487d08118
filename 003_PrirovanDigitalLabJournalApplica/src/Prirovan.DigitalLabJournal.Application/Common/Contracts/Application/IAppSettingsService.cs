/*
 * Declares asynchronous reads of three settings groups: identity, token and file storage. Each
 * read is wrapped in a Result that carries a response shaped for editing those settings.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Application;

using Common.Models;

using Prirovan.DigitalLabJournal.Application.Features.AppSettings.Queries.GetSettings.GetFileStorageSettings;
using Prirovan.DigitalLabJournal.Application.Features.AppSettings.Queries.GetSettings.GetIdentitySettings;
using Prirovan.DigitalLabJournal.Application.Features.AppSettings.Queries.GetSettings.GetTokenSettings;

public interface IAppSettingsService
{
    Task<Result<GetIdentitySettingsForEditResponse>> GetIdentitySettings();

    Task<Result<GetTokenSettingsForEditResponse>> GetTokenSettings();

    Task<Result<GetFileStorageSettingsForEditResponse>> GetFileStorageSettings();
}
