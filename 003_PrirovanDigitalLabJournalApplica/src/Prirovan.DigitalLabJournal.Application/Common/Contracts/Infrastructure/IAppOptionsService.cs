/*
 * Gives consumers one injectable source for each group of application options, from client and JWT
 * settings through identity, file storage, exception and email settings. Each getter returns its
 * own options model, except the sub-domain, which comes back as a bare string.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models.ApplicationOptions;
using Prirovan.DigitalLabJournal.Application.Common.Models.ApplicationOptions.ApplicationIdentityOptions;

namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure
{
    public interface IAppOptionsService
    {
        AppClientOptions GetAppClientOptions();

        AppJwtOptions GetAppJwtOptions();

        AppUserOptions GetAppUserOptions();

        AppLockoutOptions GetAppLockoutOptions();

        AppPasswordOptions GetAppPasswordOptions();

        AppSignInOptions GetAppSignInOptions();

        AppTokenOptions GetAppTokenOptions();

        AppFileStorageOptions GetAppFileStorageOptions();

        AppExceptionOptions GetAppExceptionOptions();

        string GetSubDomain();

        EmailServiceOptions GetEmailSeviceOptions();
    }
}
