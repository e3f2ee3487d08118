/*
 * Formats an expected value range as a small caption line. OnInitialized reads the ValueRange
 * parameter once and fills at most one of three text fields, chosen by the range type.
 * BuildRenderTree then shows the first non-empty field in a caption-style MudText, or renders
 * nothing. The text reflects the parameter values present when the component first initialized.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals.Components;

public class ExpectedValueRange : ComponentBase
{
    /// <summary>
    /// The else-if chain in OnInitialized sets at most one of these three fields, and the rest stay
    /// null.
    /// </summary>
    private string? _tolerance;
    private string? _minMax;
    private string? _regex;

    [Inject]
    private IStringLocalizer<ExpectedValueRange> _localizer { get; set; } = default!;

    [Inject]
    private NavigationHistory _navigationHistory { get; set; } = default!;

    [Inject]
    private NavigationManager _navigationManager { get; set; } = default!;
    [Inject]
    private ISnackbar _snackbar { get; set; } = default!;
    [Inject]
    private IDialogService _dialogService { get; set; } = default!;
    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; }
    [Inject]
    private IAppStateManager _appStateManager { get; set; }

    [Parameter]
    public ExpectedValueRangeResponse? ValueRange { get; set; }

    [Parameter]
    public string Unit { get; set; } = default!;

    [Parameter]
    public string? DisplayFormat { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The order here (tolerance, then min/max, then regex) follows the branch order in
        // OnInitialized.
        var text = !string.IsNullOrEmpty(_tolerance) ? _tolerance
            : !string.IsNullOrEmpty(_minMax) ? _minMax
            : _regex;

        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, nameof(MudText.Typo), Typo.caption);
        // ChildContent is a fragment that writes the chosen text. Sequence number 3 belongs to
        // that inner builder.
        builder.AddAttribute(2, nameof(MudText.ChildContent), (RenderFragment)(content => content.AddContent(3, text)));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // A base value is required. The bounds come from lifted nullable arithmetic, which is why
        // `?.` comes before ToString. Example: DecimalValue 10, LowerTolerance 0.5, UpperTolerance
        // 1, DisplayFormat "0.0" and Unit "mL" give "9.5 <> 10.0 <> 11.0 mL".
        if (ValueRange?.ExpectedValueRangeType == ExpectedValueRangeType.ExpectedValueWithTolerance && ValueRange?.DecimalValue is not null)
        {
            _tolerance = !string.IsNullOrEmpty(DisplayFormat)
                ? $"{(ValueRange.DecimalValue - ValueRange.LowerTolerance)?.ToString(DisplayFormat)} <> {ValueRange.DecimalValue?.ToString(DisplayFormat)} <> {(ValueRange.DecimalValue + ValueRange.UpperTolerance)?.ToString(DisplayFormat)} {Unit}"
                : $"{ValueRange.DecimalValue - ValueRange.LowerTolerance} <> {ValueRange.DecimalValue} <> {ValueRange.DecimalValue + ValueRange.UpperTolerance} {Unit}";
        }
        else if (ValueRange?.ExpectedValueRangeType == ExpectedValueRangeType.MinMax && (ValueRange?.MinValue is not null || ValueRange?.MaxValue is not null))
        {
            _minMax = !string.IsNullOrEmpty(DisplayFormat)
                ? $"{ValueRange.MinValue?.ToString(DisplayFormat)} - {ValueRange.MaxValue?.ToString(DisplayFormat)} {Unit}"
                : $"{ValueRange.MinValue} - {ValueRange.MaxValue} {Unit}";
        }
        else if(ValueRange?.ExpectedValueRangeType == ExpectedValueRangeType.RegularExpression)
        {
            // A null pattern leaves _regex null, so the component renders nothing.
            if(ValueRange?.Regex is not null)
            {
                _regex = ValueRange.Regex;
            }
        }
    }
}
