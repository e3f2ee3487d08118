using System.Threading.Tasks;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Reporting
{
    public interface IBackgroundReportingService
    {
        /// <summary>
        /// request is untyped, so the implementation decides which report it builds. Tenant id and
        /// name are passed explicitly, in line with SetTenantInfo using the name for background
        /// jobs.
        /// </summary>
        Task InitiateReport(object request
            , Guid reportId
            , string userNameIdentifier
            , Guid? tenantId = null
            , string tenantName = "");

        /// <summary>
        /// This will return the "Report" entity containing the exported pdf path.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="reportId"></param>
        /// <param name="baseUrl"></param>
        /// <param name="userNameIdentifier"></param>
        /// <param name="tenantId"></param>
        /// <param name="tenantName"></param>
        /// <returns></returns>
        Task<FileMetaData> ExportDataAsPdfInBackground(object request
            , Guid reportId
            , string baseUrl
            , string userNameIdentifier
            , Guid? tenantId = null
            , string tenantName = "");
    }
}
