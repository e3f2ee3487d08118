/*
 * Shows a journal version's settings, description and columns in a form whose inputs are all
 * locked, and offers a button that deletes the version after the user confirms. The component
 * loads the list of data types once at startup and passes it to the column list. Every other value
 * is read from the parameters each time the component renders. BuildRenderTree builds the markup
 * by hand: a DrasalixForm bound to JournalVersionRequest holds three sections (settings, details
 * and actions), and small helper methods emit each field inside its own region. The delete button
 * only asks for confirmation and then raises OnDelete, so the removal itself happens in whichever
 * parent handles that callback.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Infrastructure.DataTypes;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Components.Forms;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components;

public class DeleteVersionForm : ComponentBase
{
    [Inject]
    private JournalVersionsMapper _mapper { get; set; }

    [Inject]
    private DataTypesManager _dataTypesManager { get; set; }

    [Inject]
    private NavigationHistory _navigationHistory { get; set; }

    [Inject]
    private NavigationManager _navigationManager { get; set; }

    [Inject]
    private ISnackbar _snackbar { get; set; }

    [Inject]
    private IDialogService _dialogService { get; set; }

    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; }

    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; }

    [Inject]
    private IAppStateManager _appStateManager { get; set; }

    /// <summary>
    /// Comes from an ancestor component and is passed to the data-type load; if no ancestor
    /// supplies one, it holds the default token, which never cancels.
    /// </summary>
    [CascadingParameter]
    private CancellationToken CancellationToken { get; set; }
    [Parameter] public IStringLocalizer Localizer { get; set; }
    /// <summary>
    /// This is the form model that all displayed values are read from; the cron input is the only
    /// field here that writes back into it, to ExecutionInterval.
    /// </summary>
    [Parameter] public EditJournalVersionApiRequest JournalVersionRequest { get; set; }
    [Parameter] public JournalResponse Journal { get; set; }
    [Parameter] public JournalVersionResponse JournalVersion { get; set; }
    /// <summary>
    /// Raised only after the confirmation dialog is accepted; the parent that handles this callback
    /// must do the actual delete.
    /// </summary>
    [Parameter] public EventCallback OnDelete { get; set; }

    /// <summary>
    /// Set by OnInitializedAsync, so it can still be null if a render happens while that load is
    /// pending; the column list must cope with that.
    /// </summary>
    private List<DataTypeResponse> _dataTypes;

    /// <summary>
    /// Starts as true and feeds the ReadOnly, Disabled and Clearable settings of the inputs, so
    /// every field only displays its value.
    /// </summary>
    private bool _readOnlyForm = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<DrasalixForm<EditJournalVersionApiRequest>>(1);
        builder.AddComponentParameter(2, "FormModel", JournalVersionRequest);
        builder.AddComponentParameter(3, "FormName", "AddJournalVersionForm");
        builder.AddComponentParameter(4, "Localizer", Localizer);
        // The form hands an EditContext to its child content; this lambda ignores it and returns
        // RenderFormContent as the fragment.
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Three sections render in a fixed order (settings, details, actions), and their sequence
    /// numbers 0 to 11 stay unique within this builder.
    /// </summary>
    private void RenderFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Class", "d-flex flex-lg-row flex-column gap-lg-2 gap-0");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderSettings);
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(4);
        builder.AddComponentParameter(5, "Elevation", 0);
        builder.AddComponentParameter(6, "Class", "d-flex flex-column");
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)RenderDetails);
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(8);
        builder.AddComponentParameter(9, "Elevation", 0);
        builder.AddComponentParameter(10, "Class", "d-flex flex-lg-row flex-column gap-lg-2 gap-0");
        builder.AddComponentParameter(11, "ChildContent", (RenderFragment)RenderActions);
        builder.CloseComponent();
    }

    /// <summary>
    /// Each field gets its own outer sequence (0 to 4), and each inner component restarts at 0.
    /// This is safe because AddFormField wraps every field in a region.
    /// </summary>
    private void RenderSettings(RenderTreeBuilder builder)
    {
        AddFormField(builder, 0, "flex-1", field =>
        {
            field.OpenComponent<DateOnlyInput>(0);
            field.AddComponentParameter(1, "Value", JournalVersionRequest.ValidFrom);
            field.AddComponentParameter(2, "Label", Localizer["Valid From"].Value);
            field.AddComponentParameter(3, "ShowApplyButton", false);
            field.AddComponentParameter(4, "Clearable", !_readOnlyForm);
            field.AddComponentParameter(5, "Readonly", _readOnlyForm);
            field.CloseComponent();
        });

        AddFormField(builder, 1, "flex-1", field =>
        {
            field.OpenComponent<MudNumericField<int?>>(0);
            field.AddComponentParameter(1, "Value", JournalVersionRequest.PreIntervalNotificationInDays);
            field.AddComponentParameter(2, "Label", Localizer["Pre interval notification in days"].Value);
            field.AddComponentParameter(3, "Variant", Variant.Outlined);
            field.AddComponentParameter(4, "Margin", Margin.Dense);
            field.AddComponentParameter(5, "Clearable", !_readOnlyForm);
            field.AddComponentParameter(6, "ReadOnly", _readOnlyForm);
            field.AddComponentParameter(7, "Adornment", Adornment.End);
            field.CloseComponent();
        });

        AddFormField(builder, 2, "flex-1", field =>
        {
            // Stays read-only whatever _readOnlyForm holds. ValueChanged still writes edits into
            // the request, and ValueExpression tells the form's EditContext which model property
            // this field belongs to.
            field.OpenComponent<CronExpressionInput>(0);
            field.AddComponentParameter(1, "Label", Localizer["Execution interval"].Value);
            field.AddComponentParameter(2, "Required", false);
            field.AddComponentParameter(3, "ReadOnly", true);
            field.AddComponentParameter(4, "Value", JournalVersionRequest.ExecutionInterval);
            field.AddComponentParameter(5, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => JournalVersionRequest.ExecutionInterval = value));
            field.AddComponentParameter(6, "ValueExpression",
                (Expression<Func<string>>)(() => JournalVersionRequest.ExecutionInterval));
            field.CloseComponent();
        });

        // The bool is copied into the radio group and no change callback is attached, so the group
        // only reflects the request's current value.
        AddFormField(builder, 3, "flex-1", field =>
            AddYesNoField(field, 0, Localizer["Redirect after adding an entry"].Value,
                JournalVersionRequest.RedirectAfterAddRow, "redirect-after-add-entry"));

        AddFormField(builder, 4, "flex-1", field =>
            AddYesNoField(field, 0, Localizer["Show last inserted row"].Value,
                JournalVersionRequest.ShowLastInsertedRow, "mud-input-required redirect-after-add-entry"));
    }

    private void RenderDetails(RenderTreeBuilder builder)
    {
        AddFormField(builder, 0, "flex-grow-1 mb-6", field =>
        {
            field.OpenComponent<MudTextField<string>>(0);
            field.AddComponentParameter(1, "Value", JournalVersionRequest.Description);
            field.AddComponentParameter(2, "Label", Localizer["Description"].Value);
            field.AddComponentParameter(3, "Lines", 4);
            field.AddComponentParameter(4, "MaxLines", 4);
            field.AddComponentParameter(5, "AutoGrow", true);
            field.AddComponentParameter(6, "Variant", Variant.Outlined);
            field.AddComponentParameter(7, "Margin", Margin.Dense);
            field.AddComponentParameter(8, "FullWidth", true);
            field.AddComponentParameter(9, "Clearable", !_readOnlyForm);
            field.AddComponentParameter(10, "ReadOnly", _readOnlyForm);
            field.CloseComponent();
        });

        // Wraps the column list in an outlined field, and the wrapper shares the read-only state.
        AddFormField(builder, 1, "flex-grow-1 mb-6", field =>
        {
            field.OpenComponent<MudField>(0);
            field.AddComponentParameter(1, "Label", Localizer["Columns"].Value);
            field.AddComponentParameter(2, "Variant", Variant.Outlined);
            field.AddComponentParameter(3, "Margin", Margin.Dense);
            field.AddComponentParameter(4, "InnerPadding", true);
            field.AddComponentParameter(5, "Disabled", _readOnlyForm);
            field.AddComponentParameter(6, "ChildContent", (RenderFragment)(columns =>
            {
                columns.OpenComponent<VersionDesignerColumnList>(0);
                // The column list gets the request's Columns together with the loaded data types,
                // so it can show each column's type.
                columns.AddComponentParameter(1, "JournalVersionColumnsRequest", JournalVersionRequest.Columns);
                columns.AddComponentParameter(2, "DataTypes", _dataTypes);
                columns.AddComponentParameter(3, "ReadOnlyForm", _readOnlyForm);
                columns.AddComponentParameter(4, "Localizer", Localizer);
                columns.CloseComponent();
            }));
            field.CloseComponent();
        });
    }

    private void RenderActions(RenderTreeBuilder builder)
    {
        AddFormField(builder, 0, "flex-1", field =>
        {
            field.OpenComponent<MudButton>(0);
            field.AddComponentParameter(1, "Variant", Variant.Filled);
            field.AddComponentParameter(2, "Color", MudBlazor.Color.Error);
            // EventCallback.Factory uses this component as the receiver, so the component
            // re-renders after HandleOnDelete completes.
            field.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleOnDelete));
            field.AddComponentParameter(4, "FullWidth", true);
            field.AddComponentParameter(5, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudIcon>(0);
                content.AddComponentParameter(1, "Icon", DrasalixIcons.Delete);
                content.CloseComponent();

                content.OpenComponent<MudText>(2);
                content.AddComponentParameter(3, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(0, Localizer["Delete version '{0}'", JournalVersion.VersionIndexString].Value)));
                content.CloseComponent();
            }));
            field.CloseComponent();
        });
    }

    /// <summary>
    /// The region gives the caller's content its own sequence-number space, so the fixed numbers 0
    /// to 2 here never clash with the numbers the caller uses around the call.
    /// </summary>
    private static void AddFormField(RenderTreeBuilder builder, int sequence, string cssClass, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<DrasalixFormField>(0);
        builder.AddComponentParameter(1, "Class", cssClass);
        builder.AddComponentParameter(2, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds a labelled Yes/No pair for a bool setting. The value argument selects which radio
    /// appears checked, and groupClass is passed through as the group's CSS class.
    /// </summary>
    private void AddYesNoField(RenderTreeBuilder builder, int sequence, string label, bool value, string groupClass)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudField>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "Margin", Margin.Dense);
        builder.AddComponentParameter(4, "InnerPadding", false);
        builder.AddComponentParameter(5, "Disabled", _readOnlyForm);
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(field =>
        {
            field.OpenComponent<MudRadioGroup<bool>>(0);
            field.AddComponentParameter(1, "Value", value);
            field.AddComponentParameter(2, "Class", groupClass);
            field.AddComponentParameter(3, "ChildContent", (RenderFragment)(group =>
            {
                // Yes maps to true and No maps to false, and each radio gets its own region
                // sequence (0 and 1).
                AddRadio(group, 0, true, Localizer["Yes"].Value);
                AddRadio(group, 1, false, Localizer["No"].Value);
            }));
            field.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The radio is disabled together with the rest of the form, and text becomes its only child
    /// content.
    /// </summary>
    private void AddRadio(RenderTreeBuilder builder, int sequence, bool value, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudRadio<bool>>(0);
        builder.AddComponentParameter(1, "Value", value);
        builder.AddComponentParameter(2, "Dense", true);
        builder.AddComponentParameter(3, "Size", MudBlazor.Size.Small);
        builder.AddComponentParameter(4, "Disabled", _readOnlyForm);
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(radio => radio.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    protected override async Task OnInitializedAsync()
    {
        // The base call runs before the load, so any base-class setup happens before the await.
        await base.OnInitializedAsync();

        // The request is awaited with the cascaded token; the fields that do not need data types
        // can render before it finishes.
        _dataTypes = await _dataTypesManager.GetAll(CancellationToken);
    }

    private async Task HandleOnDelete()
    {
        // The message names the version index, the journal name and its QM code as format
        // arguments 0, 1 and 2.
        var confirmationMessage = Localizer[
            "Are you sure to delete version '{0}' of journal '{1}' (QM-Code '{2}')?",
            JournalVersion.VersionIndexString, Journal.Name, Journal.QMCode];

        // Shows a dialog with an error-coloured confirm button, using the title and confirm text
        // built from the version index.
        var confirmed = await ConfirmDialog.Create(
            ds: _dialogService,
            title: Localizer["Delete version '{0}'", JournalVersion.VersionIndexString],
            message: confirmationMessage,
            submitColor: MudBlazor.Color.Error,
            confirmButtonString:
                Localizer["Yes, delete version '{0}'", JournalVersion.VersionIndexString]);
        
        // Declining the dialog returns without raising OnDelete, so nothing is deleted.
        if (confirmed == false) return;

        // Hands control to the parent's handler, which awaits here before the method completes.
        await OnDelete.InvokeAsync();
    }
}
