/*
 * Maps Application Result values onto HTTP responses. A 204 status gives an empty response, and
 * other successes wrap the payload. Failures, like the validation and routing errors raised
 * elsewhere, go through Error.
 */
using System.Net;
using Microsoft.AspNetCore.WebUtilities;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Server.Web;

/// <summary>The wire format: success is {"payload": T} with the result's status, an error is an <see cref="ApiErrorResponse"/>.</summary>
public static class ApiResults
{
    /// <summary>
    /// The 204 arm matches before IsSuccess is checked, so a 204 result never has a body, while a
    /// success with 201 sends its payload wrapper with status 201.
    /// </summary>
    public static IResult ToHttpResult<T>(this Result<T> result) => result.StatusCode switch
    {
        HttpStatusCode.NoContent => Results.NoContent(),
        _ when result.IsSuccess => Results.Json(new SuccessResult<T> { Payload = result.Payload! }, statusCode: (int)result.StatusCode),
        _ => Error((int)result.StatusCode, result.Message, result.Errors)
    };

    public static async Task<IResult> ToHttpResult<T>(this Task<Result<T>> result) => (await result).ToHttpResult();

    /// <summary>
    /// Title is the standard reason phrase for the status, so 400 gives "Bad Request". Null errors
    /// become an empty list.
    /// </summary>
    public static IResult Error(int status, string? message, IEnumerable<KeyValuePair<string, string>>? errors = null, string? innerException = null) =>
        Results.Json(new ApiErrorResponse
        {
            Title = ReasonPhrases.GetReasonPhrase(status),
            Status = status,
            ErrorMessage = message,
            InnerException = innerException,
            ValidationErrors = (errors ?? []).Select(error => new ApiErrorResponse.ValidationError { Name = error.Key, Reason = error.Value }).ToList()
        }, statusCode: status);
}
