/*
 * Carries an automatic error report from the client to the API. An ErrorIdentifier ties the report
 * to a single error, and ExceptionNode holds the exception data. The nested class collects the
 * browser, device, OS, GPU, screen and network details, and every one of those fields may be null.
 * The report also carries the local and UTC time as offsets, plus a numeric UTC timestamp.
 */
using Prirovan.DigitalLabJournal.CrossCutting.Utilities;

namespace Prirovan.DigitalLabJournal.Application.ErrorFeedback;

public sealed class SendAutomaticErrorFeedbackApiRequest
{
    public Guid ErrorIdentifier { get; set; }
    public ExceptionNode? ExceptionNode { get; set; }
    public CustomBrowerInformation? BrowerInformation { get; set; }
    public DateTimeOffset CurrentLocalDateTimeOffset { get; set; }
    public DateTimeOffset CurrentUTCDateTimeOffset { get; set; }
    /// <summary>
    /// Sent as a plain long beside the two DateTimeOffset values.
    /// </summary>
    public long CurrentUTCTimeStamp { get; set; }

    /// <summary>
    /// Every member is nullable, so a client that cannot detect a detail simply leaves it unset.
    /// </summary>
    public sealed class CustomBrowerInformation
    {
        public string? BrowserMajor { get; set; }
        public string? BrowserName { get; set; }
        public string? BrowserVersion { get; set; }
        public string? CPUArchitect { get; set; }
        public string? DeviceModel { get; set; }
        public string? DeviceType { get; set; }
        public string? DeviceVendor { get; set; }
        public string? EngineName { get; set; }
        public string? EngineVersion { get; set; }
        public string? GPURenderer { get; set; }
        public string? GPUVendor { get; set; }
        public string? IP { get; set; }
        public bool? IsAndroid { get; set; }
        public bool? IsDesktop { get; set; }
        public bool? IsMobile { get; set; }
        public bool? IsTablet { get; set; }
        public bool? IsIPad { get; set; }
        public bool? IsIPadPro { get; set; }
        public bool? IsIPhone { get; set; }
        public string? OSName { get; set; }
        public string? OSVersion { get; set; }
        public string? ScreenResolution { get; set; }
        public string? TimeZone { get; set; }
        public string? UserAgent { get; set; }
    }
}
