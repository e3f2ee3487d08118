/*
 * Posts error feedback to the server. There is one route for automatic reports, built from browser
 * data, and one for reports the user writes. Each request body is serialized by the shared API
 * service, and the reply carries a bool payload. Neither call takes a cancellation token, so these
 * posts cannot be cancelled from here.
 */
using Prirovan.DigitalLabJournal.Application.ErrorFeedback;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.ErrorFeedback;

public sealed class ErrorFeedbackApiService  : IErrorFeedbackApiService
{
    private readonly IApiService _apiService;
    private readonly FeedbackEndpoints _feedbackEndpoints;

    public ErrorFeedbackApiService(IApiService httpService, FeedbackEndpoints feedbacksEndpoints)
    {
        _apiService = httpService;
        _feedbackEndpoints = feedbacksEndpoints;
    }

    public async Task<ApiResponseWrapper<bool>> SendAutomaticFeedbackAsync(SendAutomaticErrorFeedbackApiRequest model)
    {
        return await _apiService.Post<SendAutomaticErrorFeedbackApiRequest, bool>(_feedbackEndpoints.PostAutomaticFeedback(), model);
    }

    public async Task<ApiResponseWrapper<bool>> SendUserFeedbackAsync(SendUserErrorFeedbackApiRequest model)
    {
        return await _apiService.Post<SendUserErrorFeedbackApiRequest, bool>(_feedbackEndpoints.PostUserFeedback(), model);
    }
}
