/*
 * Shows a dialog for picking a default cron execution interval and hands the chosen expression
 * back to the caller. The static Create methods open the dialog and await its result. Submit
 * closes it with the selected value, Cancel dismisses it, and GetDescription turns an expression
 * into readable text.
 */
using Hangfire;
using CronExpressionDescriptor;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

using MudBlazor;

using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Components;

public partial class DefaultCronExpressionDialog
{
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = null!;

    /// <summary>
    /// Submit returns this value as the dialog data; it stays null until something sets it.
    /// </summary>
    private string _selectedDefaultExecutionInterval = null!;

    [Inject] private IStringLocalizer<DefaultCronExpressionDialog> _localizer { get; set; } = null!;

    private void Cancel()
    {
        MudDialog.Cancel();
    }

    private void Submit()
    {
        MudDialog.Close(_selectedDefaultExecutionInterval);
    }

    public static async Task<string?> Create(IDialogService dialogService)
    {
        var dialogOption = dialogService.GetDefaultDialogOption();

        return await Create(dialogService, dialogOption);
    }

    public static async Task<string?> Create(IDialogService dialogService, DialogOptions options)
    {
        // The first await yields the dialog reference; awaiting its Result then waits until the
        // dialog closes.
        var dialogResult = await (await dialogService.ShowAsync<DefaultCronExpressionDialog>(string.Empty, options))
            .Result!;

        // Cancelled or empty results both come back as null, so callers treat null as no choice.
        if (dialogResult.Canceled || dialogResult.Data == null)
        {
            return null;
        }

        return dialogResult.Data as string;
    }

    private string GetDescription(string expression)
    {
        // Because parse errors aren't thrown, an invalid expression yields error text instead of
        // an exception.
        return ExpressionDescriptor.GetDescription(expression, new Options
        {
            ThrowExceptionOnParseError = false
        });
    }
}
