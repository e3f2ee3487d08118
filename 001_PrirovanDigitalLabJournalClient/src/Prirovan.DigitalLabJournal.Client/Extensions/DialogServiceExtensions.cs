/*
 * Builds the shared dialog options: a close button, closing on Escape, and full width capped at
 * Medium.
 */
using MudBlazor;

namespace Prirovan.DigitalLabJournal.Client.Extensions;

public static class DialogServiceExtensions
{
    public static DialogOptions GetDefaultDialogOption(this IDialogService dialogService) => new()
    {
        CloseButton = true,
        CloseOnEscapeKey = true,
        FullWidth = true,
        MaxWidth = MaxWidth.Medium
    };
}
