/*
 * Shows a dialog for the reason of a violation, in one of three modes chosen by boolean flags, and
 * returns the violation when the user confirms. In EditMode the dialog shows a required multi-line
 * text field two-way bound to Violation.ReasonAction. In DeleteMode or ShowMode it shows the
 * reason as read-only text. ShowMode also hides the confirm button, so Cancel is the only way out.
 * The static Create methods pass title, content, confirm button color and text, the flags and the
 * violation as dialog parameters, show the dialog, and await its result. They return the
 * ViolationResponse from a confirmed dialog, or null when it was canceled. Submit decides per mode
 * whether the dialog may close.
 */
using System.Threading.Tasks;
using Prirovan.DigitalLabJournal.Application.Violation;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;

namespace Prirovan.DigitalLabJournal.Client.Components;

public class ViolationReasonDialog : CancelableComponent
{
    /// <summary>
    /// Captured only when the text field is rendered, which happens in EditMode. Otherwise it stays
    /// null, which is why Submit calls Validate through ?. on it.
    /// </summary>
    private MudTextField<string> _violationReasonActionRef;

    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
    [Parameter] public string Title { get; set; }
    [Parameter] public string Content { get; set; }

    /// <summary>
    /// Color and label of the confirm button. They default to Color.Success and an empty label.
    /// </summary>
    [Parameter] public Color SuccessButtonColor { get; set; } = Color.Success;
    [Parameter] public string SuccessButtonText { get; set; } = string.Empty;
    /// <summary>
    /// The three mode flags are separate parameters. The render code and Submit each test them one
    /// by one, not as a single choice.
    /// </summary>
    [Parameter] public bool EditMode { get; set; } = default!;
    [Parameter] public bool DeleteMode { get; set; } = default!;
    [Parameter] public bool ShowMode { get; set; } = default!;
    [Parameter] public ViolationResponse Violation { get; set; } = default!;
    [Parameter] public EventCallback<ViolationResponse> ViolationChanged { get; set; } = default!;

    [Inject] private IStringLocalizer<ViolationReasonDialog> _localizer { get; set; } = default!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager? _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService? _dialogService { get; set; } = default!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = default!;

    [Inject] private IAppStateManager _appStateManager { get; set; } = default!;

    /// <summary>
    /// The dialog has three parts: a title line, a content area whose controls depend on the mode
    /// flags, and an action row of buttons.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<MudBlazor.MudDialog>(1);
        builder.AddComponentParameter(2, "DefaultFocus", DefaultFocus.Element);
        builder.AddAttribute(3, "TitleContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.OpenComponent<MudText>(4);
            titleBuilder.AddComponentParameter(5, "Typo", Typo.h6);
            titleBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(7, Title);
            }));
            titleBuilder.CloseComponent();
        }));
        builder.AddAttribute(8, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudText>(9);
            contentBuilder.AddComponentParameter(10, "Typo", Typo.h5);
            contentBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(12, Content);
            }));
            contentBuilder.CloseComponent();

            // EditMode field: four fixed lines, required and clearable. Value and ValueChanged
            // together form a two-way binding onto Violation.ReasonAction. The For expression
            // links the field's validation to that same property.
            if (EditMode)
            {
                contentBuilder.OpenComponent<MudTextField<string>>(13);
                contentBuilder.AddComponentParameter(14, "For",
                    (System.Linq.Expressions.Expression<Func<string>>)(() => Violation.ReasonAction));
                contentBuilder.AddComponentParameter(15, "Label", _localizer["Violation reason"].Value);
                contentBuilder.AddComponentParameter(16, "Variant", Variant.Outlined);
                contentBuilder.AddComponentParameter(17, "Margin", Margin.Dense);
                contentBuilder.AddComponentParameter(18, "Lines", 4);
                contentBuilder.AddComponentParameter(19, "MaxLines", 4);
                contentBuilder.AddComponentParameter(20, "Required", true);
                // The required-field message is a fixed string passed as it is, not a localized
                // one.
                contentBuilder.AddComponentParameter(21, "RequiredError", "Please enter violation reason");
                contentBuilder.AddComponentParameter(22, "Clearable", true);
                contentBuilder.AddComponentParameter(23, "Value", Violation.ReasonAction);
                contentBuilder.AddComponentParameter(24, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, (string value) =>
                    {
                        Violation.ReasonAction = value;
                    }));
                contentBuilder.AddComponentReferenceCapture(25,
                    reference => _violationReasonActionRef = (MudTextField<string>)reference);
                contentBuilder.CloseComponent();
            }

            // Read-only modes show the existing reason as plain text, with no field to change it.
            if (DeleteMode || ShowMode)
            {
                contentBuilder.OpenComponent<MudText>(26);
                contentBuilder.AddComponentParameter(27, "Typo", Typo.h5);
                contentBuilder.AddAttribute(28, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(29, Violation.ReasonAction);
                }));
                contentBuilder.CloseComponent();
            }
        }));
        // The action row lays the buttons side by side. Each button has class flex-1, so the
        // buttons split the width equally.
        builder.AddAttribute(30, "DialogActions", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<MudPaper>(31);
            actionsBuilder.AddComponentParameter(32, "Elevation", 0);
            actionsBuilder.AddComponentParameter(33, "Class", "d-flex flex-1 align-center gap-2");
            actionsBuilder.AddAttribute(34, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                paperBuilder.OpenComponent<MudButton>(35);
                paperBuilder.AddComponentParameter(36, "Variant", Variant.Filled);
                paperBuilder.AddComponentParameter(37, "ButtonType", ButtonType.Button);
                paperBuilder.AddComponentParameter(38, "Color", Color.Default);
                paperBuilder.AddComponentParameter(39, "Class", "flex-1");
                paperBuilder.AddComponentParameter(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                paperBuilder.AddAttribute(41, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.OpenComponent<MudText>(42);
                    buttonBuilder.AddAttribute(43, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(44, _localizer["Cancel"].Value);
                    }));
                    buttonBuilder.CloseComponent();
                }));
                paperBuilder.CloseComponent();

                // The confirm button is left out in ShowMode. From that mode the dialog can only
                // end canceled, and Create then returns null.
                if (!ShowMode)
                {
                    paperBuilder.OpenComponent<MudButton>(45);
                    paperBuilder.AddComponentParameter(46, "Variant", Variant.Filled);
                    paperBuilder.AddComponentParameter(47, "ButtonType", ButtonType.Submit);
                    paperBuilder.AddComponentParameter(48, "Color", SuccessButtonColor);
                    paperBuilder.AddComponentParameter(49, "Class", "flex-1");
                    paperBuilder.AddComponentParameter(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                    paperBuilder.AddAttribute(51, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.OpenComponent<MudText>(52);
                        buttonBuilder.AddAttribute(53, "ChildContent", (RenderFragment)(textBuilder =>
                        {
                            textBuilder.AddContent(54, SuccessButtonText);
                        }));
                        buttonBuilder.CloseComponent();
                    }));
                    paperBuilder.CloseComponent();
                }
            }));
            actionsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Validate runs first so an empty required field shows its error message. In EditMode the
    /// dialog closes only when ReasonAction is non-empty: for example, with ReasonAction "",
    /// IsNullOrEmpty is true, the field is marked invalid and the dialog stays open. DeleteMode
    /// closes at once with the violation as result data. With neither flag set, Submit does
    /// nothing.
    /// </summary>
    private void Submit()
    {
        _violationReasonActionRef?.Validate();

        if (EditMode)
        {
            if (!string.IsNullOrEmpty(Violation?.ReasonAction))
            {
                MudDialog.Close(DialogResult.Ok(Violation));
            }
        }

        if (DeleteMode)
        {
            MudDialog.Close(DialogResult.Ok(Violation));
        }
    }

    /// <summary>
    /// A canceled result makes Create return null.
    /// </summary>
    private void Cancel()
    {
        MudDialog!.Cancel();
    }

    /// <summary>
    /// Convenience overload that takes the dialog options from the GetDefaultDialogOption extension
    /// and passes every other argument on unchanged.
    /// </summary>
    public static async Task<ViolationResponse?> Create(IDialogService dialogService, string title, string content,
        Color successButtonColor, string successButtonText,
        bool editMode, bool deleteMode, bool showMode, ViolationResponse violation)
    {
        var dialogOptions = dialogService!.GetDefaultDialogOption();

        return await Create(dialogService, title, content, successButtonColor, successButtonText, editMode, deleteMode,
            showMode, violation, dialogOptions);
    }

    /// <summary>
    /// Shows the dialog and awaits its result. A value comes back only when the result is not
    /// canceled and Data is not null. Data is cast with as, so an object that is not a
    /// ViolationResponse also comes back as null.
    /// </summary>
    public static async Task<ViolationResponse?> Create(IDialogService? dialogService, string title, string content,
        Color successButtonColor, string successButtonText, bool editMode, bool deleteMode, bool showMode,
        ViolationResponse violation, DialogOptions dialogOptions)
    {
        var parameters = GetDialogParameter(title, content, successButtonColor, successButtonText, editMode, deleteMode,
            showMode,
            violation);
        var dialog = await dialogService!.ShowAsync<ViolationReasonDialog>(string.Empty, parameters, dialogOptions);

        var result = await dialog.Result;

        if (!result.Canceled && result.Data is not null)
        {
            return result.Data as ViolationResponse;
        }

        return null;
    }

    /// <summary>
    /// Packs the values into typed dialog parameters. Each lambda names the matching [Parameter]
    /// property, so the names stay in step with the component's properties.
    /// </summary>
    private static DialogParameters<ViolationReasonDialog> GetDialogParameter(string title, string content,
        Color successButtonColor, string successButtonText, bool editMode, bool deleteMode, bool showMode,
        ViolationResponse violation)

    {
        var parameter = new DialogParameters<ViolationReasonDialog>();
        parameter.Add(x => x.Title, title);
        parameter.Add(x => x.Content, content);
        parameter.Add(x => x.SuccessButtonColor, successButtonColor);
        parameter.Add(x => x.SuccessButtonText, successButtonText);
        parameter.Add(x => x.EditMode, editMode);
        parameter.Add(x => x.DeleteMode, deleteMode);
        parameter.Add(x => x.ShowMode, showMode);
        parameter.Add(x => x.Violation, violation);
        return parameter;
    }
}
