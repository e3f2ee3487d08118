/*
 * Describes a report for editing: title, file name, content type, query string, file URI, and a
 * ReportStatus from the client's Enums namespace.
 */
using Prirovan.DigitalLabJournal.Client.Enums;

namespace Prirovan.DigitalLabJournal.Client.Features.Reports.GetReportForEdit;

public sealed class GetReportForEditResponse
{
    public string Title { get; set; }
    public string FileName { get; set; }
    public string ContentType { get; set; }
    public string QueryString { get; set; }
    public ReportStatus Status { get; set; }
    public string FileUri { get; set; }
}
