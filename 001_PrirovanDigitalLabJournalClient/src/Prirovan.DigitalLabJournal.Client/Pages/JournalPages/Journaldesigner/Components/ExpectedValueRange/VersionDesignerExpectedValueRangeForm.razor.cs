/*
 * Code-behind for a Blazor form that edits an expected-value-range request owned by the parent
 * through two-way binding. Choosing a type through the string-backed selector parses it into the
 * enum, notifies the parent, shows at most one of three input sections and nulls the fields the
 * chosen type does not use. The same show and clean-up pair runs on initialization, so an incoming
 * model is trimmed to its type before the first render. Each field change revalidates the form and
 * pushes the model back to the parent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ExpectedValueRangeApi;
using Prirovan.DigitalLabJournal.Client.Components.Forms;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components.ExpectedValueRange;

public partial class VersionDesignerExpectedValueRangeForm
{
    
    [Parameter] public IStringLocalizer Localizer { get; set; } = null!;
    /// <summary>
    /// Must be set before OnInitialized, which dereferences it; the instance is mutated in place,
    /// so the parent's object changes even before any callback fires.
    /// </summary>
    [Parameter] public ExpectedValueRangeApiRequest ExpectedValueRange { get; set; } = null!;
    [Parameter] public EventCallback<ExpectedValueRangeApiRequest> ExpectedValueRangeChanged {get; set; }
    [Parameter] public EventCallback OnValidSubmit { get; set; }
    [Parameter] public EventCallback OnCancelClick { get; set; }
    [Parameter] public bool Readonly { get; set; }
    [Parameter] public bool EditMode { get; set; } = false;
    /// <summary>
    /// Assigned by the component reference in the markup; OnFieldChangedHandler assumes it is set.
    /// </summary>
    private DrasalixForm<ExpectedValueRangeApiRequest> _drasalixFormRef;

    /// <summary>
    /// At most one of these flags is true at a time; SetShowSection clears all three first, so None
    /// or an unmatched type leaves every section hidden.
    /// </summary>
    private bool _showToleranceSection = false;
    private bool _showMinMaxSection = false;
    private bool _showRegexSection = false;

    protected override void OnInitialized()
    {
        base.OnInitialized();
        SetShowSection();
        CleanUpExpectedValueRangeModel();
    }

    private string _expectedValueRangeType
    {
        // Yields the enum member name, for example "MinMax", which the setter parses back into the
        // enum.
        get => ExpectedValueRange.ExpectedValueRangeType.ToString();
        set
        {
            var expectedValueRangeType = ExpectedValueRangeType.None;

            // An empty or whitespace selection maps to None instead of reaching Enum.Parse, which
            // throws on such input.
            if (!string.IsNullOrWhiteSpace(value))
            {
                expectedValueRangeType = (ExpectedValueRangeType)Enum.Parse(typeof(ExpectedValueRangeType), value);
            }

            ExpectedValueRange.ExpectedValueRangeType = expectedValueRangeType;
            // The setter cannot await, so the callback is dispatched without waiting; it passes
            // the same instance, so the clean-up below is also visible to the parent.
            InvokeAsync(() => ExpectedValueRangeChanged.InvokeAsync(ExpectedValueRange));

            SetShowSection();
            CleanUpExpectedValueRangeModel();
        }
    }

    private void SetShowSection()
    {
        _showToleranceSection = false;
        _showMinMaxSection = false;
        _showRegexSection = false;

        switch (ExpectedValueRange.ExpectedValueRangeType)
        {
            case ExpectedValueRangeType.ExpectedValueWithTolerance:
                _showToleranceSection = true;
                break;
            case ExpectedValueRangeType.MinMax:
                _showMinMaxSection = true;
                break;
            case ExpectedValueRangeType.RegularExpression:
                _showRegexSection = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// EditMode alone selects the icon, colour and label, so the three helpers always agree.
    /// </summary>
    private string GetAppIcon()
    {
        if (EditMode)
        {
            return DrasalixIcons.Edit;
        }
        return DrasalixIcons.Add;
    }

    private Color GetSubmitButtonColor()
    {
        if (EditMode)
        {
            return Color.Warning;
        }
        return Color.Success;
    }

    private string GetSubmitButtonText()
    {
        if (EditMode)
        {
            return Localizer["Edit"];
        }
        return Localizer["Add"];
    }

    /// <summary>
    /// Keeps only the fields of the current type: switching from MinMax to RegularExpression nulls
    /// MinValue, MaxValue, DecimalValue and both tolerances but keeps Regex, while
    /// ExpectedValueWithTolerance keeps DecimalValue, LowerTolerance and UpperTolerance.
    /// </summary>
    private void CleanUpExpectedValueRangeModel()
    {
        switch (ExpectedValueRange.ExpectedValueRangeType)
        {
            case ExpectedValueRangeType.None:
                ExpectedValueRange.MinValue = null;
                ExpectedValueRange.MaxValue = null;
                ExpectedValueRange.DecimalValue = null;
                ExpectedValueRange.LowerTolerance = null;
                ExpectedValueRange.UpperTolerance = null;
                ExpectedValueRange.Regex = null;
                break;
            case ExpectedValueRangeType.ExpectedValueWithTolerance:
                ExpectedValueRange.MinValue = null;
                ExpectedValueRange.MaxValue = null;
                ExpectedValueRange.Regex = null;
                break;
            case ExpectedValueRangeType.MinMax:
                ExpectedValueRange.DecimalValue = null;
                ExpectedValueRange.LowerTolerance = null;
                ExpectedValueRange.UpperTolerance = null;
                ExpectedValueRange.Regex = null;
                break;
            case ExpectedValueRangeType.RegularExpression:
                ExpectedValueRange.MinValue = null;
                ExpectedValueRange.MaxValue = null;
                ExpectedValueRange.DecimalValue = null;
                ExpectedValueRange.LowerTolerance = null;
                ExpectedValueRange.UpperTolerance = null;
                break;
            default:
                break;
        }
    }

    private void OnFieldChangedHandler(Microsoft.AspNetCore.Components.Forms.FieldChangedEventArgs obj)
    {
        // Validates the whole form rather than only the changed field, then notifies the parent
        // without awaiting the returned task.
        _drasalixFormRef.Validate();
        ExpectedValueRangeChanged.InvokeAsync(ExpectedValueRange);
    }
}
