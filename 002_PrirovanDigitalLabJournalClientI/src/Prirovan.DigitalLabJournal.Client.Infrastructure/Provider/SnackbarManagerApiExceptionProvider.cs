/*
 * Formats an ApiErrorResponse into one multi-line message and shows it as an error snackbar.
 */
using System.Text;
using MudBlazor;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Provider
{
    public sealed class SnackbarManagerApiExceptionProvider
    {
        private readonly ISnackbar _snackbar;
        /// <summary>
        /// Reused across calls; ShowError clears it first so text from an earlier error never
        /// carries over.
        /// </summary>
        private readonly StringBuilder sb = new StringBuilder();

        public SnackbarManagerApiExceptionProvider(ISnackbar snackbar)
        {
            _snackbar = snackbar;
        }

        /// <summary>
        /// Lines appear in fixed order: title, error message, inner exception, then one line per
        /// validation reason; null or empty parts are skipped.
        /// </summary>
        public void ShowError(ApiErrorResponse apiErrorResponse)
        {
            sb.Clear();

            if (!string.IsNullOrEmpty(apiErrorResponse.Title))
            {
                sb.AppendLine(apiErrorResponse.Title);
            }

            if (!string.IsNullOrEmpty(apiErrorResponse.ErrorMessage))
            {
                sb.AppendLine(apiErrorResponse.ErrorMessage);
            }

            if (!string.IsNullOrEmpty(apiErrorResponse.InnerException))
            {
                sb.AppendLine(apiErrorResponse.InnerException);
            }

            if (apiErrorResponse.ValidationErrors is not null && apiErrorResponse.ValidationErrors.Any())
            {
                foreach (var validationError in apiErrorResponse.ValidationErrors)
                {
                    sb.AppendLine(validationError.Reason);
                }
            }

            // CloseAfterNavigation removes the error once the user navigates away, so it does not
            // linger on the next page.
            _snackbar.Add(sb.ToString(), Severity.Error, options => { options.CloseAfterNavigation = true; });
        }
    }
}
