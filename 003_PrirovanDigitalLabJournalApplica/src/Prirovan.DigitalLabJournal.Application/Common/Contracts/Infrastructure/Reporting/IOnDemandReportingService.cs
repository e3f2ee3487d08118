/*
 * Declares an on-demand PDF export that takes untyped data and returns an untyped result.
 */
using System.Threading.Tasks;

namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Reporting
{
    public interface IOnDemandReportingService
    {
        Task<object> ExportDataAsPdfOnDemand(object data, string baseUrl, string issuerName);
    }
}
