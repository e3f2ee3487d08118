/*
 * Builds an automatic error-feedback request from browser details and clock values that the caller
 * supplies. Each BrowserInfo property is copied one by one into the request's nested browser type,
 * and the clock values are passed through unchanged; none are computed here. browserInfo must not
 * be null, because reading its first property would then throw a NullReferenceException.
 */
using PSC.Blazor.Components.BrowserDetect;

using Prirovan.DigitalLabJournal.Application.ErrorFeedback;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.ErrorFeedback;

public sealed class ErrorFeedbackMapper
{
    public SendAutomaticErrorFeedbackApiRequest Map(BrowserInfo browserInfo, DateTimeOffset currentLocalDateTimeOffset, DateTimeOffset currentUTCDateTimeOffset, long currentUTCTimeStamp)
    {
        // Property names match one-to-one. A new property on either type must be added here by
        // hand, or it will stay at its default.
        var customBrowerInformation = new SendAutomaticErrorFeedbackApiRequest.CustomBrowerInformation()
        {
            BrowserMajor = browserInfo.BrowserMajor,
            BrowserName = browserInfo.BrowserName,
            BrowserVersion = browserInfo.BrowserVersion,
            CPUArchitect = browserInfo.CPUArchitect,
            DeviceModel = browserInfo.DeviceModel,
            DeviceType = browserInfo.DeviceType,
            DeviceVendor = browserInfo.DeviceVendor,
            EngineName = browserInfo.EngineName,
            EngineVersion = browserInfo.EngineVersion,
            GPURenderer = browserInfo.GPURenderer,
            GPUVendor = browserInfo.GPUVendor,
            IP = browserInfo.IP,
            IsAndroid = browserInfo.IsAndroid,
            IsDesktop = browserInfo.IsDesktop,
            IsMobile = browserInfo.IsMobile,
            IsTablet = browserInfo.IsTablet,
            IsIPad = browserInfo.IsIPad,
            IsIPadPro = browserInfo.IsIPadPro,
            IsIPhone = browserInfo.IsIPhone,
            OSName = browserInfo.OSName,
            OSVersion = browserInfo.OSVersion,
            ScreenResolution = browserInfo.ScreenResolution,
            TimeZone = browserInfo.TimeZone,
            UserAgent = browserInfo.UserAgent
        };

        // The local and UTC offsets and the UTC timestamp are stored exactly as given, so their
        // agreement with each other depends on the caller.
        var automaticErrorFeedoback = new SendAutomaticErrorFeedbackApiRequest()
        {
            BrowerInformation = customBrowerInformation,
            CurrentLocalDateTimeOffset = currentLocalDateTimeOffset,
            CurrentUTCTimeStamp = currentUTCTimeStamp,
            CurrentUTCDateTimeOffset = currentUTCDateTimeOffset
        };

        return automaticErrorFeedoback;
    }
}
