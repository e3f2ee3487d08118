/*
 * Wraps the outcome of an API call: a success flag, the HTTP status and optional error details.
 * The generic subclass adds a payload.
 */
using System.Net;

namespace Prirovan.DigitalLabJournal.CrossCutting;

public class ApiResponseWrapper
{
    public bool IsSuccessStatusCode { get; }
    public HttpStatusCode StatusCode { get; }
    public ApiErrorResponse? ApiErrorResponse { get; }

    /// <summary>
    /// ApiErrorResponse stays null when this constructor is used.
    /// </summary>
    public ApiResponseWrapper(bool isSuccessStatusCode, HttpStatusCode statusCode)
    {
        IsSuccessStatusCode = isSuccessStatusCode;
        StatusCode = statusCode;
    }

    /// <summary>
    /// Sets the status through the other constructor, then attaches the error.
    /// </summary>
    public ApiResponseWrapper(ApiErrorResponse? apiErrorResponse, bool isSuccessStatusCode, HttpStatusCode statusCode)
        : this(isSuccessStatusCode, statusCode)
    {
        ApiErrorResponse = apiErrorResponse;
    }
}

public class ApiResponseWrapper<T> : ApiResponseWrapper
{
    /// <summary>
    /// With the error constructor this stays at its default, which is null for reference types.
    /// </summary>
    public T Payload { get; } = default!;

    public ApiResponseWrapper(T payload, bool isSuccessStatusCode, HttpStatusCode statusCode)
        : base(isSuccessStatusCode, statusCode)
    {
        Payload = payload;
    }

    public ApiResponseWrapper(ApiErrorResponse? apiErrorResponse, bool isSuccessStatusCode, HttpStatusCode statusCode)
        : base(apiErrorResponse, isSuccessStatusCode, statusCode)
    {
    }
}
