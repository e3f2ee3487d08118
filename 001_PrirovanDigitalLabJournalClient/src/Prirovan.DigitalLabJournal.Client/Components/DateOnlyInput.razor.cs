/*
 * Shows a MudBlazor date picker in a flat paper container, optionally followed by an apply button.
 * The parent binds a DateTimeOffset? Value, and the component keeps a DateTime? copy for the
 * picker, reloaded from Value on initialization and on every parameter set. Dates picked by the
 * user go through the InnerValue setter, which updates Value and raises ValueChanged. The picker's
 * action area holds a Today button and a Cancel button. Both act through the captured picker
 * reference, so they only work once the component has rendered.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Components;

public class DateOnlyInput : ComponentBase
{
    [Inject]
    private IStringLocalizer<DateOnlyInput> _localizer { get; set; } = null!;
    [Inject]
    private NavigationHistory _navigationHistory { get; set; } = null!;
    [Inject]
    private NavigationManager _navigationManager { get; set; } = null!;
    [Inject]
    private ISnackbar _snackbar { get; set; } = null!;
    [Inject]
    private IDialogService _dialogService { get; set; } = null!;
    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; } = null!;
    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; } = null!;
    [Inject]
    private IAppStateManager _appStateManager { get; set; } = null!;

    [Parameter]
    public string? Label { get; set; }
    [Parameter]
    public string ContainerClass { get; set; } = "d-flex align-center gap-2";
    [Parameter]
    public bool ShowApplyButton { get; set; }
    [Parameter]
    public string? ApplyButtonText { get; set; }
    [Parameter]
    public int DisplayMonths { get; set; } = 1;
    [Parameter]
    public bool Required { get; set; }
    [Parameter]
    public string? RequiredError { get; set; }
    [Parameter]
    public string? Class { get; set; }
    [Parameter]
    public string? Style { get; set; }
    [Parameter]
    public bool Clearable { get; set; }
    [Parameter]
    public string? ErrorText { get; set; }
    [Parameter]
    public bool Error { get; set; }
    [Parameter]
    public bool Readonly { get; set; }
    
    /// <summary>
    /// Raised only by the apply button, which exists only while ShowApplyButton is true.
    /// </summary>
    [Parameter]
    public EventCallback OnApply { get; set; }
    // DateTimeOffset? value of this date picker
    [Parameter]
    public DateTimeOffset? Value { get; set; }
    [Parameter]
    public EventCallback<DateTimeOffset?> ValueChanged { get; set; }

    /// <summary>
    /// Set by the reference capture during render and unassigned before the first render, so Today
    /// and the Cancel handler depend on rendering having happened.
    /// </summary>
    private MudDatePicker _picker = null!;
    
    /// <summary>
    /// Lifecycle methods write this field directly rather than the property, so reloading from
    /// Value does not raise ValueChanged.
    /// </summary>
    private DateTime? _innerValue;

    private DateTime? InnerValue
    {
        get => _innerValue;
        set
        {
            _innerValue = value;
            // A picked date whose Kind is Unspecified or Local gets the local offset from the
            // constructor. ToLocalTime then leaves it unchanged, while a Utc value is shifted to
            // local clock time.
            Value = value.HasValue ? new DateTimeOffset(value.Value).ToLocalTime() : null;
            // InvokeAsync runs the callback on the renderer's dispatcher. Its task is not awaited,
            // so the setter returns before the parent has handled the change.
            InvokeAsync(() => ValueChanged.InvokeAsync(value));
        }
    }

    /// <summary>
    /// The sequence numbers are fixed constants, so the renderer can match frames across renders
    /// when diffing, including the conditionally emitted apply button.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, nameof(MudPaper.Elevation), 0);
        builder.AddComponentParameter(2, nameof(MudPaper.Class), ContainerClass);
        builder.AddAttribute(3, nameof(MudPaper.ChildContent), (RenderFragment)(content =>
        {
            content.OpenComponent<MudDatePicker>(4);
            content.AddComponentParameter(5, "Class", Class);
            content.AddComponentParameter(6, "Label", Label);
            content.AddComponentParameter(7, "HelperTextOnFocus", true);
            content.AddComponentParameter(8, "Variant", Variant.Outlined);
            content.AddComponentParameter(9, "Margin", Margin.Dense);
            content.AddComponentParameter(10, "PickerVariant", PickerVariant.Dialog);
            content.AddComponentParameter(11, "Clearable", Clearable);
            content.AddComponentParameter(12, "ShowWeekNumbers", true);
            content.AddComponentParameter(13, "DisplayMonths", DisplayMonths);
            content.AddComponentParameter(14, "AutoClose", true);
            // The culture is read on each render, so the picker follows the UI culture current at
            // that time.
            content.AddComponentParameter(15, "Culture", CultureInfo.CurrentUICulture);
            content.AddComponentParameter(16, "Style", Style);
            content.AddComponentParameter(17, "Required", Required);
            content.AddComponentParameter(18, "RequiredError", RequiredError);
            content.AddComponentParameter(19, "ErrorText", ErrorText);
            content.AddComponentParameter(20, "Error", Error);
            content.AddComponentParameter(21, "ReadOnly", Readonly);
            // Date and DateChanged form the two-way binding: the picker shows InnerValue, and each
            // change it makes is written back through the InnerValue setter.
            content.AddComponentParameter(22, "Date", InnerValue);
            content.AddComponentParameter(23, "DateChanged",
                EventCallback.Factory.Create<DateTime?>(this, date => InnerValue = date));
            // The actions template ignores the picker instance it is given and uses the captured
            // _picker instead.
            content.AddAttribute(24, "PickerActions", (RenderFragment<MudPicker<DateTime?>>)(_ => actions =>
            {
                actions.OpenComponent<MudPaper>(25);
                actions.AddComponentParameter(26, nameof(MudPaper.Elevation), 0);
                actions.AddComponentParameter(27, nameof(MudPaper.Class), "d-flex flex-grow-1 align-center gap-2");
                actions.AddAttribute(28, nameof(MudPaper.ChildContent), (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<MudButton>(29);
                    buttons.AddComponentParameter(30, nameof(MudButton.Variant), Variant.Outlined);
                    buttons.AddComponentParameter(31, nameof(MudButton.FullWidth), true);
                    buttons.AddComponentParameter(32, nameof(MudButton.OnClick),
                        EventCallback.Factory.Create<MouseEventArgs>(this, Today));
                    buttons.AddAttribute(33, nameof(MudButton.ChildContent),
                        (RenderFragment)(text => text.AddContent(34, (string)_localizer["Today"])));
                    buttons.CloseComponent();

                    buttons.OpenComponent<MudButton>(36);
                    buttons.AddComponentParameter(37, nameof(MudButton.Variant), Variant.Filled);
                    buttons.AddComponentParameter(38, nameof(MudButton.FullWidth), true);
                    buttons.AddComponentParameter(39, nameof(MudButton.Color), Color.Default);
                    // Closing with false dismisses the dialog without submitting, so any pending
                    // selection is not committed.
                    buttons.AddComponentParameter(40, nameof(MudButton.OnClick),
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => _picker.CloseAsync(false)));
                    buttons.AddAttribute(41, nameof(MudButton.ChildContent),
                        (RenderFragment)(text => text.AddContent(42, (string)_localizer["Cancel"])));
                    buttons.CloseComponent();
                }));
                actions.CloseComponent();
            }));
            // The captured reference is reassigned on each render.
            content.AddComponentReferenceCapture(43, reference => _picker = (MudDatePicker)reference);
            content.CloseComponent();

            if (ShowApplyButton)
            {
                content.OpenComponent<MudButton>(44);
                content.AddComponentParameter(45, nameof(MudButton.OnClick),
                    EventCallback.Factory.Create<MouseEventArgs>(this, OnApplyClick));
                content.AddComponentParameter(46, nameof(MudButton.Size), Size.Large);
                content.AddComponentParameter(47, nameof(MudButton.Variant), Variant.Outlined);
                content.AddComponentParameter(48, nameof(MudButton.Color), Color.Primary);
                content.AddComponentParameter(49, nameof(MudButton.Class), "flex-shrink-0");
                content.AddAttribute(50, nameof(MudButton.ChildContent), (RenderFragment)(button =>
                {
                    button.OpenComponent<MudIcon>(51);
                    button.AddComponentParameter(52, nameof(MudIcon.Icon), DrasalixIcons.Refresh);
                    button.CloseComponent();

                    button.OpenComponent<MudText>(54);
                    button.AddAttribute(55, nameof(MudText.ChildContent),
                        (RenderFragment)(text => text.AddContent(56, ApplyButtonText)));
                    button.CloseComponent();
                }));
                content.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private async Task Today()
    {
        // Passing true makes GoToDate select today as well as navigate to it.
        await _picker.GoToDate(DateTime.Today, true);
        // Closing with submit true commits the selection, which comes back through DateChanged
        // into InnerValue.
        await _picker.CloseAsync(true);
    }
    
    private async Task OnApplyClick()
    {
        await OnApply.InvokeAsync();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // DateTime drops the offset and keeps the wall-clock time. A Value of 10:00 at +02:00
        // gives 10:00 with Kind Unspecified.
        _innerValue = Value?.DateTime;
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Runs each time the parent supplies parameters, so a re-rendering parent overwrites
        // whatever the picker last set unless it has taken ValueChanged into its own Value.
        _innerValue = Value?.DateTime;
    }

    /// <summary>
    /// Lets code holding a component reference set the date. It goes through the setter, so Value
    /// is updated and ValueChanged fires exactly as for a user pick.
    /// </summary>
    public void SetInnerValue(DateTime? dateTime)
    {
        InnerValue = dateTime;
    }
}
