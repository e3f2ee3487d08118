/*
 * Builds error-feedback emails from either a user-written or an automatic error report and sends
 * them to the email service's default receivers. Both public methods read the current user's id
 * through the HTTP context accessor, log it, choose a fixed subject and compose a body. They then
 * share SendFeedback, which turns the service's boolean into a Result. The automatic path builds
 * its body by walking the reported exception chain and adding browser, device and time details.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prirovan.DigitalLabJournal.Application.Common.Contracts;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Common.Models.Email;
using Prirovan.DigitalLabJournal.CrossCutting.Utilities;

namespace Prirovan.DigitalLabJournal.Application.ErrorFeedback;

internal sealed class ErrorFeedbackManager
{
    private readonly IEmailService _emailService;
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly ILogger<ErrorFeedbackManager> _logger;
    private readonly IStringLocalizer<ErrorFeedbackManager> _localizer;

    public ErrorFeedbackManager(IEmailService emailService,
        IHttpContextAccessor httpContextAccessor,
        ILogger<ErrorFeedbackManager> logger,
        IStringLocalizer<ErrorFeedbackManager> localizer)
    {
        _emailService = emailService;
        _httpContextAccessor = httpContextAccessor;
        _logger = logger;
        _localizer = localizer;
    }

    public async Task<Result<bool>> SendUserFeedback(SendUserErrorFeedbackApiRequest model)
    {
        var userId = _httpContextAccessor.GetUserId();
        _logger.LogInformation("Sending user error feedback email to default receivers for userId: {userId}", userId);
        // The body only joins the feedback text and the error identifier with CRLF. The user id
        // goes to the log but not into this email.
        var messageBody = $"UserFeedback: {model.Feedback} \r\nErrorIdentifier: {model.ErrorIdentifier}";
        var subject = "DRASALIX user error feedback subject";
        return await SendFeedback(subject, messageBody);
    }

    public async Task<Result<bool>> SendAutomaticFeedback(SendAutomaticErrorFeedbackApiRequest model)
    {
        var userId = _httpContextAccessor.GetUserId();
        _logger.LogInformation("Sending automatic error feedback email to default receivers for {userId}", userId);
        // The userId is passed on so that the automatic email body carries it, unlike the
        // user-feedback body.
        var messageBody = GetAutomaticErrorFeedbackMessageBody(model, userId);
        var subject = "DRASALIX automatic error feedback subject";
        return await SendFeedback(subject, messageBody);
    }

    /// <summary>
    /// If the service reports success, the result is Created with true. Otherwise it is ServerError
    /// with a localized message and false, so callers can branch on either the status or the value.
    /// </summary>
    private async Task<Result<bool>> SendFeedback(string subject, string messageBody)
    {
        var isSend = await _emailService.SendEmailToDefaultReceiversAsync(new DefaultTemplateEmailModel
        {
            Subject = subject,
            MessageBody = messageBody
        });

        if (isSend)
        {
            return Result<bool>.Response.Created(isSend);
        }

        // The English text is the localizer key; IStringLocalizer returns the key itself when no
        // translation is found.
        return Result<bool>.Response.ServerError(_localizer["Sending error feedback failed, please try again later"],
            false);
    }

    /// <summary>
    /// The exception part is built only when ExceptionNode is present. Otherwise it stays empty and
    /// the body starts with the separator and the browser details.
    /// </summary>
    private string GetAutomaticErrorFeedbackMessageBody(SendAutomaticErrorFeedbackApiRequest model, string userId)
    {
        var exceptionMessage = "";
        if (model.ExceptionNode != null)
        {
            var exceptionNode = model.ExceptionNode!;

            exceptionMessage =
                $"exception message: {exceptionNode?.Message} \r\n exception type: {exceptionNode?.TypeString} \r\n stack trace: {exceptionNode?.StackTrace} \r\n";
            var innerException = exceptionNode?.InnerException;
            // This follows InnerException until it is null. Each level adds only its message and
            // type, not its stack trace, so a chain of two inner exceptions adds two such
            // segments.
            while (innerException != null)
            {
                exceptionMessage +=
                    $"inner exception message: {innerException.Message} \r\n inner exception type: {innerException.TypeString}";
                innerException = innerException.InnerException;
            }
        }

        // Precondition: BrowerInformation must be set. The null-forgiving operator only silences
        // the compiler, so a null value would throw when its members are read below.
        var browserInformation = model.BrowerInformation!;
        var browserModelMessage =
            $"browser: {browserInformation.UserAgent} \r\n screen resolution: {browserInformation.ScreenResolution} \r\n ip: {browserInformation.IP} \r\n system: {browserInformation.DeviceType} {browserInformation.CPUArchitect} {browserInformation.GPURenderer} {browserInformation.GPUVendor} \r\n operating system: {browserInformation.OSName} {browserInformation.OSVersion} \r\n timezone: {browserInformation.TimeZone} \r\n local Time: {model.CurrentLocalDateTimeOffset} \r\n utc time: {model.CurrentUTCDateTimeOffset} \r\n timestamp: {model.CurrentUTCTimeStamp}";

        // The final order is the exception details, the browser and time block, the user id, then
        // the error identifier.
        return
            $"{exceptionMessage} \r\n {browserModelMessage} \r\n UserId: {userId} \r\n ErrorIdentifier: {model.ErrorIdentifier}";
    }
}
