/*
 * Header controls for the violations list: a taken-care-of filter and an earliest-occurrence date,
 * each a value plus Changed callback for two-way binding, and a refresh callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Violations.Components;

public partial class ViolationsHeader
{
    [Parameter]
    public bool? TookCareOf {get; set;}
    [Parameter]
    public EventCallback<bool?> TookCareOfChanged { get; set; }
    [Parameter]
    public DateTimeOffset? OccurrenceAfter {get; set;}
    [Parameter]
    public EventCallback<DateTimeOffset?> OccurrenceAfterChanged { get; set; }
    [Parameter]
    public EventCallback OnRefresh { get; set; }

    /// <summary>
    /// Text comes from the ViolationsPage resources, so the header shares that page's translations.
    /// </summary>
    [Inject]
    private IStringLocalizer<ViolationsPage> _localizer { get; set; }

    /// <summary>
    /// Passes the value on without setting TookCareOf, so the shown value changes only after the
    /// parent stores it and re-renders.
    /// </summary>
    private async Task TookCareOfChangedHandler(bool? value)
    {
        await TookCareOfChanged.InvokeAsync(value);
    }

    private async Task OccurrenceAfterChangedHandler(DateTimeOffset? value)
    {
        await OccurrenceAfterChanged.InvokeAsync(value);
    }
}
