/*
 * Takes a visibility flag and an optional message from the parent component, and injects a
 * localizer typed to the overlay.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;

namespace Prirovan.DigitalLabJournal.Client.Shared;

public partial class AppOverlay
{
    [Parameter] public bool OverlayVisible { get; set; }
    [Parameter] public string? Message { get; set; }
    [Inject] IStringLocalizer<AppOverlay> _localizer { get; set; }
}
