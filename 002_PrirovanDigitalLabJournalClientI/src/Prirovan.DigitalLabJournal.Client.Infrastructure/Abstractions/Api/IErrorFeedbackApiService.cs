/*
 * Contract for sending error reports to the API, either raised automatically or written by a user.
 * Each call returns a wrapped boolean and takes no cancellation token.
 */
using Prirovan.DigitalLabJournal.Application.ErrorFeedback;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;

public interface IErrorFeedbackApiService
{
    Task<ApiResponseWrapper<bool>> SendAutomaticFeedbackAsync(SendAutomaticErrorFeedbackApiRequest model);
    Task<ApiResponseWrapper<bool>> SendUserFeedbackAsync(SendUserErrorFeedbackApiRequest model);
}
