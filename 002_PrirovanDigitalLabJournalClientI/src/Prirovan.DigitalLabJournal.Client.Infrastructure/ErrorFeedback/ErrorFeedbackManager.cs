/*
 * Sends error feedback and hides transport failures from the caller. Any exception from the API
 * service is caught and ignored, which leaves the response null. Only a response that arrives with
 * an unsuccessful status is shown through the snackbar provider.
 */
using Prirovan.DigitalLabJournal.Application.ErrorFeedback;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Provider;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.ErrorFeedback;

public sealed class ErrorFeedbackManager  : IApiManager
{
    private readonly IErrorFeedbackApiService _errorFeedbackApiService;
    private readonly SnackbarManagerApiExceptionProvider _snackBarProvider;

    public ErrorFeedbackManager(IErrorFeedbackApiService errorFeedbackApiService,
                                SnackbarManagerApiExceptionProvider snackbarManagerApiExceptionProvider)
    {
        _errorFeedbackApiService = errorFeedbackApiService;
        _snackBarProvider = snackbarManagerApiExceptionProvider;
    }

    public async Task<bool> SendAutomaticFeedbackAsync(SendAutomaticErrorFeedbackApiRequest automaticErrorFeedbackApiRequest)
    {
        // Starting at null is what lets an exception fall through: in that case the later switch
        // sees no response.
        ApiResponseWrapper<bool> errorFeedbackApiResponse = null;

        try
        {
            errorFeedbackApiResponse = await _errorFeedbackApiService.SendAutomaticFeedbackAsync(automaticErrorFeedbackApiRequest);
        }
        catch (Exception)
        {
        }

        // A null response gives a null bool?, which matches no case. So after an exception nothing
        // is shown and the method returns true. Only an explicit false status gives false.
        switch (errorFeedbackApiResponse?.IsSuccessStatusCode)
        {
            case false:
            {
                _snackBarProvider.ShowError(errorFeedbackApiResponse.ApiErrorResponse);
                return false;
            }
        }

        // This point is reached on success and also when an exception was swallowed above.
        return true;
    }

    public async Task SendUserFeedbackAsync(SendUserErrorFeedbackApiRequest model)
    {
        ApiResponseWrapper<bool> errorFeedbackApiResponse = null;

        try
        {
            errorFeedbackApiResponse = await _errorFeedbackApiService.SendUserFeedbackAsync(model);
        }
        catch (Exception)
        {
        }

        // Same rule as the automatic path, but no result is returned. After an exception nothing
        // is reported; a failed status shows the snackbar.
        switch (errorFeedbackApiResponse?.IsSuccessStatusCode)
        {
            case false:
            {
                _snackBarProvider.ShowError(errorFeedbackApiResponse.ApiErrorResponse);
                break;
            }
        }
    }
}
