/*
 * Turns an unhandled exception into a status and optional field errors, logs only server errors,
 * and writes the error response.
 */
using FluentValidation;
using Microsoft.AspNetCore.Diagnostics;
using Prirovan.DigitalLabJournal.Application.Exceptions;

namespace Prirovan.DigitalLabJournal.Server.Web;

/// <summary>Maps the product's exceptions to the statuses the managers answer with, in the wire format.</summary>
public sealed class ApiExceptionHandler(ILogger<ApiExceptionHandler> logger) : IExceptionHandler
{
    public async ValueTask<bool> TryHandleAsync(HttpContext httpContext, Exception exception, CancellationToken cancellationToken)
    {
        // Arms are tried from top to bottom. An ApplicationResultException without validation
        // errors falls through to the later arms or to 500, BadHttpRequestException keeps its own
        // status, and the cast in the last arm gives the tuple its type.
        var (status, errors) = exception switch
        {
            ApplicationResultException { ValidationErrors.Count: > 0 } e => (StatusCodes.Status400BadRequest, e.ValidationErrors.ToList()),
            ValidationException e => (StatusCodes.Status400BadRequest, e.Errors.Select(f => KeyValuePair.Create(f.PropertyName, f.ErrorMessage)).ToList()),
            NotFoundException => (StatusCodes.Status404NotFound, null),
            ResourceGoneException or JournalLockedException => (StatusCodes.Status410Gone, null),
            VersionOnReleasedException or ExpectedValueRangeTypeException or HttpHeaderException => (StatusCodes.Status400BadRequest, null),
            BadHttpRequestException e => (e.StatusCode, null),
            _ => (StatusCodes.Status500InternalServerError, (List<KeyValuePair<string, string>>?)null)
        };

        var isServerError = status == StatusCodes.Status500InternalServerError;
        if (isServerError)
        {
            logger.LogError(exception, "Unhandled exception on {Path}", httpContext.Request.Path);
        }

        // Field errors replace the message, and for 500 a generic text hides the exception's own
        // message; for example, a NotFoundException gives 404 with its message and, if present,
        // its inner exception's message.
        var message = errors is { Count: > 0 } ? null : isServerError ? "An unexpected error occurred." : exception.Message;
        await ApiResults.Error(status, message, errors, isServerError ? null : exception.InnerException?.Message).ExecuteAsync(httpContext);
        // Returning true marks the exception as handled, so no later handler runs.
        return true;
    }
}
