/*
 * Wraps an operation outcome as an optional payload, an HTTP status code, a message and a
 * key-to-error map. Every setter is private init, so results are built only through the nested
 * Response factories. Success is derived from the status code alone, so each 2xx factory yields
 * IsSuccess true and each error factory yields false. The named error factories share one helper
 * that sets the message and, unless told not to, also files it under the empty-string key of
 * Errors.
 */
using System.Net;

namespace Prirovan.DigitalLabJournal.Application.Common.Models;

public sealed class Result<T>
{
    public T? Payload { get; private init; }
    public HttpStatusCode StatusCode { get; private init; }
    public string? Message { get; private init; }
    public Dictionary<string, string> Errors { get; private init; } = new();
    /// <summary>
    /// True for 200 through 299; e.g. NoContent (204) counts as success, Locked (423) does not.
    /// </summary>
    public bool IsSuccess => (int)StatusCode is >= 200 and < 300;

    public static class Response
    {
        public static Result<T> Ok(T? payload) => new() { Payload = payload, StatusCode = HttpStatusCode.OK };

        public static Result<T> Created(T payload) => new() { Payload = payload, StatusCode = HttpStatusCode.Created };

        public static Result<T> NoContent() => new() { StatusCode = HttpStatusCode.NoContent };

        /// <summary>
        /// Keeps the payload although the status is 204, so the caller still has the object in
        /// hand.
        /// </summary>
        public static Result<T> NoContent(T payload) => new() { Payload = payload, StatusCode = HttpStatusCode.NoContent };

        public static Result<T> BadRequest(string message, bool includeMessageInErrors = true) =>
            Error(HttpStatusCode.BadRequest, message, includeMessageInErrors);

        public static Result<T> Unauthorized(string message, bool includeMessageInErrors = true) =>
            Error(HttpStatusCode.Unauthorized, message, includeMessageInErrors);

        public static Result<T> Forbidden(string message, bool includeMessageInErrors = true) =>
            Error(HttpStatusCode.Forbidden, message, includeMessageInErrors);

        public static Result<T> NotFound(string message, bool includeMessageInErrors = true) =>
            Error(HttpStatusCode.NotFound, message, includeMessageInErrors);

        public static Result<T> Gone(string message, bool includeMessageInErrors = true) =>
            Error(HttpStatusCode.Gone, message, includeMessageInErrors);

        public static Result<T> Locked(string message, bool includeMessageInErrors = true) =>
            Error(HttpStatusCode.Locked, message, includeMessageInErrors);

        public static Result<T> ServerError(string message, bool includeMessageInErrors = true) =>
            Error(HttpStatusCode.InternalServerError, message, includeMessageInErrors);

        /// <summary>
        /// Replaces the error map with the caller's dictionary and sets no message; the status is
        /// used as given, so a 2xx code here would still report success.
        /// </summary>
        public static Result<T> AddErrors(Dictionary<string, string> errors, HttpStatusCode statusCode) =>
            new() { StatusCode = statusCode, Errors = errors };

        private static Result<T> Error(HttpStatusCode statusCode, string message, bool includeMessageInErrors)
        {
            var result = new Result<T> { StatusCode = statusCode, Message = message };
            if (includeMessageInErrors)
            {
                // The empty key holds an error that belongs to no named field; passing false
                // leaves Errors empty and the text only in Message.
                result.Errors[string.Empty] = message;
            }

            return result;
        }
    }
}
