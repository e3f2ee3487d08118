/*
 * Turns an API error response into one error snackbar, with a line each for the title, the error
 * message and every validation reason. The snackbar closes when the user navigates away.
 */
using System.Text;
using MudBlazor;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Providers;

public sealed class SnackbarApiExceptionProvider
{
    private readonly ISnackbar _snackbar;

    public SnackbarApiExceptionProvider(ISnackbar snackbar)
    {
        _snackbar = snackbar;
    }

    public void ShowErrors(ApiErrorResponse? apiErrorResponse)
    {
        if (apiErrorResponse is null)
            return;

        var sb = new StringBuilder();

        if (!string.IsNullOrEmpty(apiErrorResponse.Title))
            sb.AppendLine(apiErrorResponse.Title);

        if (!string.IsNullOrEmpty(apiErrorResponse.ErrorMessage))
            sb.AppendLine(apiErrorResponse.ErrorMessage);

        // A reason equal to the error message is skipped so the same text does not appear twice; a
        // null list counts as empty.
        foreach (var validationError in (apiErrorResponse.ValidationErrors ?? []).Where(error => error.Reason != apiErrorResponse.ErrorMessage))
            sb.AppendLine(validationError.Reason);

        _snackbar.Add(sb.ToString(), Severity.Error, options => options.CloseAfterNavigation = true);
    }
}
