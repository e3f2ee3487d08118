/*
 * Generic HTTP contract that the typed API services build on. Each verb method takes a relative
 * URL, optionally a request body, and the name of the client to send through. It returns an
 * ApiResponseWrapper, which callers read for a success flag, a payload and an error response. The
 * client name defaults to "DefaultClient" unless a caller names another.
 */
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;

public interface IApiService
{
    Task<ApiResponseWrapper<TResponse>> Get<TResponse>(string url, string defaultClient = "DefaultClient", CancellationToken cancellationToken = default);
    Task<ApiResponseWrapper<TResponse>> Get<TRequest, TResponse>(string url, TRequest data, string defaultClient = "DefaultClient");
    Task<ApiResponseWrapper<TResponse>> Post<TRequest, TResponse>(string url, TRequest data, string defaultClient = "DefaultClient", CancellationToken cancellationToken = default);
    Task<ApiResponseWrapper<TResponse>> Post<TResponse>(string url, string defaultClient = "DefaultClient");
    /// <summary>
    /// The form-data variants take a ready MultipartFormDataContent as the body, so no
    /// serialization of a typed object is involved.
    /// </summary>
    Task<ApiResponseWrapper<TResponse>> PostFormData<TRequest, TResponse>(string url, MultipartFormDataContent data, string defaultClient = "DefaultClient", CancellationToken cancellationToken = default);
    Task<ApiResponseWrapper<TResponse>> Put<TResponse>(string url, string defaultClient = "DefaultClient", CancellationToken cancellationToken = default);
    Task<ApiResponseWrapper<TResponse>> Put<TRequest, TResponse>(string url, TRequest data, string defaultClient = "DefaultClient", CancellationToken cancellationToken = default);
    Task<ApiResponseWrapper<TResponse>> PutFormData<TRequest, TResponse>(string url, MultipartFormDataContent data, string defaultClient = "DefaultClient", CancellationToken cancellationToken = default);
    Task<ApiResponseWrapper<TResponse>> Delete<TResponse>(string url, string defaultClient = "DefaultClient");
    /// <summary>
    /// This Delete overload returns the non-generic wrapper with no payload, for calls where only
    /// success or failure matters.
    /// </summary>
    Task<ApiResponseWrapper> Delete(string url, string defaultClient = "DefaultClient", CancellationToken cancellationToken = default);
}
