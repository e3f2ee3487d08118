/*
 * Violation-specific layer over IApiService. Each method asks ViolationEndpoints for a URL and
 * forwards the call to the matching HTTP verb. The ApiResponseWrapper comes back unchanged, so
 * success checks and error display are left to the caller. The class is registered as
 * IViolationsApiService by the name-based scan.
 */
using Prirovan.DigitalLabJournal.Application.Violation;
using Prirovan.DigitalLabJournal.Application.Violation.EditViolation;
using Prirovan.DigitalLabJournal.Application.Violation.EditViolations;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Violations;

public class ViolationsApiService : IViolationsApiService
{
    private readonly IApiService _httpService;
    private readonly ViolationEndpoints _endpoint;

    public ViolationsApiService(IApiService httpService, ViolationEndpoints endpoint)
    {
        _httpService = httpService;
        _endpoint = endpoint;
    }

    public async Task<ApiResponseWrapper<List<ViolationResponse>>> GetAll(bool? tookCareOf, Guid? versionId, DateTimeOffset? occurrenceAfter, CancellationToken cancellationToken)
    {
        // Null filter arguments are passed to the URL builder as they are.
        var url = _endpoint.GetAll(tookCareOf, versionId, occurrenceAfter);

        var apiResult = await _httpService.Get<List<ViolationResponse>>(url, cancellationToken: cancellationToken);
        return apiResult;
    }

    public async Task<ApiResponseWrapper<ViolationResponse>> Get(Guid violationId, CancellationToken cancellationToken)
    {
        var url = _endpoint.Get(violationId);

        var apiResult = await _httpService.Get<ViolationResponse>(url, cancellationToken: cancellationToken);
        return apiResult;
    }

    public async Task<ApiResponseWrapper<ViolationResponse>> DeleteReason(Guid violationId, CancellationToken cancellationToken)
    {
        string url = _endpoint.DeleteReason(violationId);

        // Uses the generic Delete, so the server must answer with a SuccessResult envelope
        // carrying the violation, or ApiService throws.
        ApiResponseWrapper<ViolationResponse> apiResult = await _httpService.Delete<ViolationResponse>(url);
        return apiResult;
    }

    public async Task<ApiResponseWrapper<ViolationResponse>> EditReason(EditViolationReasonActionApiRequest apiRequest, CancellationToken cancellationToken)
    {
        string url = _endpoint.EditReason(apiRequest.ViolationId);

        // Sends the whole request as the JSON PUT body. The violation id appears both in the URL
        // and in the body.
        ApiResponseWrapper<ViolationResponse> apiResult = await _httpService.Put<EditViolationReasonActionApiRequest, ViolationResponse>(url, apiRequest, cancellationToken: cancellationToken);
        return apiResult;
    }

    public async Task<ApiResponseWrapper<IEnumerable<ViolationResponse>>> EditGroupReasons(EditViolationsReasonActionApiRequest apiRequest, CancellationToken cancellationToken)
    {
        // The parameterless endpoint overload builds the batch-edit URL, and the request body
        // carries everything else.
        string url = _endpoint.EditReason();

        ApiResponseWrapper<IEnumerable<ViolationResponse>> apiResult = await _httpService.Put<EditViolationsReasonActionApiRequest, IEnumerable<ViolationResponse>>(url, apiRequest, cancellationToken: cancellationToken);
        return apiResult;
    }
}
