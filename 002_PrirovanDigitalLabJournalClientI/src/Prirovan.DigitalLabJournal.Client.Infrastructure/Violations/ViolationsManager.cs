/*
 * Turns ApiResponseWrapper results into plain values for UI code. On success it returns the
 * Payload. On failure it shows the ApiErrorResponse through the snackbar provider, then returns an
 * empty list for GetAll or null for the other methods. Exceptions thrown by the API layer, such as
 * network or JSON errors, are not caught and reach the caller.
 */
using Prirovan.DigitalLabJournal.Application.Violation;
using Prirovan.DigitalLabJournal.Application.Violation.EditViolation;
using Prirovan.DigitalLabJournal.Application.Violation.EditViolations;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Provider;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Violations;

public sealed class ViolationsManager : IApiManager
{
    private readonly IViolationsApiService _violationsApi;
    private readonly SnackbarManagerApiExceptionProvider _snackBarProvider;

    public ViolationsManager(IViolationsApiService violationsApi, SnackbarManagerApiExceptionProvider snackBarProvider)
    {
        _violationsApi = violationsApi;
        _snackBarProvider = snackBarProvider;
    }

    /// <summary>
    /// Only tookCareOf is required, but it is nullable. All three filters reach the endpoint
    /// builder unchanged.
    /// </summary>
    public async Task<List<ViolationResponse>> GetAll(bool? tookCareOf, Guid? versionId = null, DateTimeOffset? occurrenceAfter = null, CancellationToken cancellationToken = default)
    {
        var apiResponse = await _violationsApi.GetAll(tookCareOf, versionId, occurrenceAfter, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return apiResponse.Payload;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        // On failure the result is an empty list, so callers cannot tell a failed load from a time
        // with no violations. Only the snackbar reports the failure.
        return new List<ViolationResponse>();
    }

    public async Task<ViolationResponse?> Get(Guid violationId, CancellationToken cancellationToken)
    {
        var apiResponse = await _violationsApi.Get(violationId, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return apiResponse.Payload;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        return null;
    }

    public async Task<ViolationResponse?> DeleteReason(Guid violationId, CancellationToken cancellationToken)
    {
        var apiResponse = await _violationsApi.DeleteReason(violationId, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return apiResponse.Payload;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        // Null means the request failed and the error has already been shown. Callers should not
        // show it again.
        return null;
    }

    public async Task<ViolationResponse?> EditReason(EditViolationReasonActionApiRequest apiRequest, CancellationToken cancellationToken)
    {
        var apiResponse = await _violationsApi.EditReason(apiRequest, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return apiResponse.Payload;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        return null;
    }

    public async Task<List<ViolationResponse>?> EditGroupReasons(EditViolationsReasonActionApiRequest apiRequest, CancellationToken cancellationToken)
    {
        var apiResponse = await _violationsApi.EditGroupReasons(apiRequest, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            // The API returns IEnumerable, and ToList copies it into the List this method
            // promises.
            return apiResponse.Payload.ToList();
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        return null;
    }
}
