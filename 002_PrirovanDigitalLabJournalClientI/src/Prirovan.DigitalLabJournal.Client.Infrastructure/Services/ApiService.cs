/*
 * Sends JSON HTTP requests through named clients from IHttpClientFactory and turns each response
 * into an ApiResponseWrapper. Every verb method creates a client, sends the request, and passes
 * the response to one of two ProcessResponse helpers. The generic helper expects a success body
 * shaped as a SuccessResult envelope and returns its Payload. On failure it returns a parsed
 * ApiErrorResponse instead. The non-generic helper, used only by the untyped Delete, ignores
 * success bodies. HTTP failures come back as a wrapper with IsSuccessStatusCode false, but
 * transport and JSON parsing errors are thrown to the caller.
 */
using Newtonsoft.Json;
using System.Text;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Services;

public sealed class ApiService : IApiService
{
    private readonly IHttpClientFactory _httpClientFactory;

    public ApiService(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    /// <summary>
    /// The url may be relative. It resolves against the named client's BaseAddress, and
    /// "DefaultClient" is used unless another name is given.
    /// </summary>
    public async Task<ApiResponseWrapper<TResponse>> Get<TResponse>(string url,
        string defaultClient = "DefaultClient",
        CancellationToken cancellationToken = default)
    {
        using HttpClient httpClient = _httpClientFactory.CreateClient(defaultClient);
        using HttpResponseMessage response = await httpClient.GetAsync(url, cancellationToken).ConfigureAwait(false);
        return await ProcessResponse<TResponse>(response);
    }

    /// <summary>
    /// Sends a GET with a JSON body. new Uri(url) accepts only absolute URLs, so a relative url
    /// that works for the other methods throws UriFormatException here.
    /// </summary>
    public async Task<ApiResponseWrapper<TResponse>> Get<TRequest, TResponse>(string url,
        TRequest data,
        string defaultClient = "DefaultClient")
    {
        StringContent content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

        var httpRequestMessage = new HttpRequestMessage
        {
            Method = HttpMethod.Get,
            RequestUri = new Uri(url),
            Content = content
        };
        
        using HttpClient httpClient = _httpClientFactory.CreateClient(defaultClient);
        using HttpResponseMessage response = await httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
        return await ProcessResponse<TResponse>(response);
    }

    public async Task<ApiResponseWrapper<TResponse>> Post<TRequest, TResponse>(string url, TRequest data, string defaultClient = "DefaultClient",
        CancellationToken cancellationToken = default)
    {
        using HttpClient httpClient = _httpClientFactory.CreateClient(defaultClient);
        // The request object is serialized with Newtonsoft.Json into a UTF-8 body with the
        // application/json content type.
        StringContent content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
        using HttpResponseMessage response = await httpClient.PostAsync(url, content, cancellationToken).ConfigureAwait(false);
        return await ProcessResponse<TResponse>(response);
    }

    /// <summary>
    /// Posts with no body, for endpoints that take all their input from the URL.
    /// </summary>
    public async Task<ApiResponseWrapper<TResponse>> Post<TResponse>(string url,
        string defaultClient = "DefaultClient")
    {
        using HttpClient httpClient = _httpClientFactory.CreateClient(defaultClient);
        using HttpResponseMessage response = await httpClient.PostAsync(url, null).ConfigureAwait(false);

        return await ProcessResponse<TResponse>(response);
    }

    /// <summary>
    /// The caller builds the multipart content, and it is sent unchanged.
    /// </summary>
    public async Task<ApiResponseWrapper<TResponse>> PostFormData<TRequest, TResponse>(string url, MultipartFormDataContent data,
        string defaultClient = "DefaultClient",
        CancellationToken cancellationToken = default)
    {
        using HttpClient httpClient = _httpClientFactory.CreateClient(defaultClient);
        using HttpResponseMessage response = await httpClient.PostAsync(url, data, cancellationToken).ConfigureAwait(false);

        return await ProcessResponse<TResponse>(response);
    }

    public async Task<ApiResponseWrapper<TResponse>> Put<TResponse>(string url,
        string defaultClient = "DefaultClient",
        CancellationToken cancellationToken = default)
    {
        using HttpClient httpClient = _httpClientFactory.CreateClient(defaultClient);
        // A null body gives a PUT with no content. The generic overload below sends JSON instead.
        HttpContent? content = null;
        using HttpResponseMessage response = await httpClient.PutAsync(url, content, cancellationToken);
        return await ProcessResponse<TResponse>(response);
    }

    public async Task<ApiResponseWrapper<TResponse>> Put<TRequest, TResponse>(string url,
        TRequest data,
        string defaultClient = "DefaultClient",
        CancellationToken cancellationToken = default)
    {
        using HttpClient httpClient = _httpClientFactory.CreateClient(defaultClient);
        StringContent content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
        using HttpResponseMessage response = await httpClient.PutAsync(url, content, cancellationToken);
        return await ProcessResponse<TResponse>(response);
    }

    public async Task<ApiResponseWrapper<TResponse>> PutFormData<TRequest, TResponse>(string url, MultipartFormDataContent data,
        string defaultClient = "DefaultClient",
        CancellationToken cancellationToken = default)
    {
        using HttpClient httpClient = _httpClientFactory.CreateClient(defaultClient);
        using HttpResponseMessage response = await httpClient.PutAsync(url, data, cancellationToken).ConfigureAwait(false);

        return await ProcessResponse<TResponse>(response);
    }

    /// <summary>
    /// Uses the generic helper, so a successful delete must return a SuccessResult envelope.
    /// </summary>
    public async Task<ApiResponseWrapper<TResponse>> Delete<TResponse>(string url,
        string defaultClient = "DefaultClient")
    {
        using HttpClient httpClient = _httpClientFactory.CreateClient(defaultClient);
        using HttpResponseMessage? response = await httpClient.DeleteAsync(url);
        return await ProcessResponse<TResponse>(response);
    }

    /// <summary>
    /// Uses the non-generic helper, so a successful response needs no body.
    /// </summary>
    public async Task<ApiResponseWrapper> Delete(string url,
        string defaultClient = "DefaultClient",
        CancellationToken cancellationToken = default)
    {
        using HttpClient httpClient = _httpClientFactory.CreateClient(defaultClient);
        using HttpResponseMessage? response = await httpClient.DeleteAsync(url, cancellationToken);
        return await ProcessResponse(response);
    }

    /// <summary>
    /// Reads the body as a string first, so both branches can parse the same text.
    /// </summary>
    private static async Task<ApiResponseWrapper<TResponse>> ProcessResponse<TResponse>(HttpResponseMessage response)
    {
        var responseBody = await response.Content.ReadAsStringAsync();

        if (response.IsSuccessStatusCode)
        {
            // A success with an empty body, such as a 204, deserializes to null and reaches the
            // throw below.
            SuccessResult<TResponse>? responseDeserialized = JsonConvert.DeserializeObject<SuccessResult<TResponse>>(responseBody);

            if (responseDeserialized != null)
            {
                return new ApiResponseWrapper<TResponse>(responseDeserialized.Payload, response.IsSuccessStatusCode, response.StatusCode);
            }

            throw new ArgumentNullException("ProcessResponse: responseDeserialized cannot be NULL.");
        }
        else
        {
            // This branch has no emptiness check. An empty body yields a null error, and a
            // non-JSON body, such as an HTML error page, makes Newtonsoft throw.
            var errorResponse = JsonConvert.DeserializeObject<ApiErrorResponse>(responseBody);
            return new ApiResponseWrapper<TResponse>(errorResponse, response.IsSuccessStatusCode, response.StatusCode);
        }
    }

    private static async Task<ApiResponseWrapper> ProcessResponse(HttpResponseMessage response)
    {
        var responseBody = await response.Content.ReadAsStringAsync();

        if (response.IsSuccessStatusCode)
        {
            // The body is read above but not parsed on success.
            return new ApiResponseWrapper(response.IsSuccessStatusCode, response.StatusCode);
        }

        ApiErrorResponse? errorResponse = null;
        // Only a non-blank error body is parsed, so an empty error response gives a wrapper whose
        // error is null.
        if (!string.IsNullOrWhiteSpace(responseBody))
        {
            errorResponse = JsonConvert.DeserializeObject<ApiErrorResponse>(responseBody);
        }

        return new ApiResponseWrapper(errorResponse, response.IsSuccessStatusCode, response.StatusCode);
    }
}
