/*
 * Shows the edit form for one journal row: a required reason text box, one AddPrimitiveDataType
 * input per column of the active version in SortOrder, and an edit button. OnInitializedAsync maps
 * the incoming row into an EditJournalRowApiRequest, and every field binding reads and writes that
 * one object. The button validates the MudForm and passes the request to OnValidSubmit only when
 * it is valid. After the first render a location-changing handler is registered; while the form is
 * touched it asks the user to confirm leaving, and Dispose removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;
using Prirovan.DigitalLabJournal.Application.JournalRows.RowValueApi;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Components.Datatypes;
using Prirovan.DigitalLabJournal.Client.Components.Forms;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalRows;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.Client.Shared;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Formgenerator.Components;

public class EditRowForm : ComponentBase, IDisposable
{
    [Inject] private JournalRowsMapper _journalRowsMapper { get; set; }

    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private IStringLocalizer<EditRowForm> _localizer { get; set; }
    [Inject] private NavigationHistory _navigationHistory { get; set; }

    [Inject] private ISnackbar _snackbar { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject] private ClientNavigationUrls _clientUrls { get; set; }
    [Inject] private IAppStateManager _appStateManager { get; set; }

    [Parameter] public Guid JournalId { get; set; }

    [Parameter] public JournalVersionResponse ActiveVersion { get; set; }

    [Parameter] public JournalRowResponse JournalRow { get; set; }

    [Parameter] public EventCallback<EditJournalRowApiRequest> OnValidSubmit { get; set; }

    private MudForm _form;
    /// <summary>
    /// Kept in sync by the MudForm through IsValidChanged; EditRow reads it right after Validate,
    /// so it reflects the latest validation.
    /// </summary>
    private bool _isFormValid;
    /// <summary>
    /// Set by the MudForm once the user edits a field; while true, the navigation handler asks for
    /// confirmation. Only DisableIsTouched or the form itself clears it.
    /// </summary>
    private bool _isTouched;
    /// <summary>
    /// Null until the first render, which is why Dispose uses a null-conditional call.
    /// </summary>
    private IDisposable _registration;
    /// <summary>
    /// Assigned in OnInitializedAsync before the first render, because the base method completes at
    /// once. BuildRenderTree dereferences it and its Values list without null checks.
    /// </summary>
    private EditJournalRowApiRequest _editJournalRowApiRequest;
    private List<AddPrimitiveDataType> _addPrimitiveDataTypeRef = new();

    /// <summary>
    /// Set-only: each assignment from a reference capture appends to the list rather than replacing
    /// an entry.
    /// </summary>
    private AddPrimitiveDataType AddPrimitiveDataTypeRef
    {
        set => _addPrimitiveDataTypeRef.Add(value);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MandatoryHint>(0);
        builder.CloseComponent();

        builder.OpenComponent<MudForm>(1);
        // Two-way bindings: the form pushes validity and touched state back into the fields
        // through the Changed callbacks.
        builder.AddComponentParameter(2, "IsValid", _isFormValid);
        builder.AddComponentParameter(3, "IsValidChanged", EventCallback.Factory.Create<bool>(this, value => _isFormValid = value));
        builder.AddComponentParameter(4, "IsTouched", _isTouched);
        builder.AddComponentParameter(5, "IsTouchedChanged", EventCallback.Factory.Create<bool>(this, value => _isTouched = value));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(formBuilder =>
        {
            formBuilder.OpenComponent<DrasalixFormField>(0);
            formBuilder.AddComponentParameter(1, "Class", "flex-grow-1 mb-6");
            formBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(reasonBuilder =>
            {
                reasonBuilder.OpenComponent<MudTextField<string>>(0);
                reasonBuilder.AddComponentParameter(1, "Label", _localizer["Reason"].Value);
                // The For expression ties the field's validation to the request's Reason property.
                reasonBuilder.AddComponentParameter(2, "For", (Expression<Func<string>>)(() => _editJournalRowApiRequest.Reason));
                reasonBuilder.AddComponentParameter(3, "Lines", 3);
                reasonBuilder.AddComponentParameter(4, "MaxLines", 3);
                reasonBuilder.AddComponentParameter(5, "AutoGrow", true);
                reasonBuilder.AddComponentParameter(6, "Variant", Variant.Outlined);
                reasonBuilder.AddComponentParameter(7, "Margin", Margin.Dense);
                reasonBuilder.AddComponentParameter(8, "Immediate", true);
                reasonBuilder.AddComponentParameter(9, "Clearable", false);
                reasonBuilder.AddComponentParameter(10, "Required", true);
                reasonBuilder.AddComponentParameter(11, "FullWidth", true);
                // Shows the localized "Please select a value for 'Reason'." message when the field
                // is left empty.
                reasonBuilder.AddComponentParameter(12, "RequiredError", GetRequiredReasonErrorMessage());
                reasonBuilder.AddComponentParameter(13, "Value", _editJournalRowApiRequest.Reason);
                // Writes straight into the request, so the Reason value sent on submit is whatever
                // was typed last. Immediate makes this happen on each keystroke.
                reasonBuilder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _editJournalRowApiRequest.Reason = value));
                reasonBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();

            // Columns are rendered in ascending SortOrder. The sequence numbers 3 to 5 repeat on
            // each loop pass, as the render tree builder allows for loops.
            foreach (JournalColumnResponse column in ActiveVersion.Columns.OrderBy(o => o.SortOrder))
            {
                // First throws InvalidOperationException if no value has a matching ColumnName.
                // The name comparison is ordinal and case-sensitive, so the mapped request must
                // hold a value for every column of the active version.
                RowValueApiRequest currentRow = _editJournalRowApiRequest.Values.First(o => o.ColumnName.Equals(column.Name));

                formBuilder.OpenComponent<DrasalixFormField>(3);
                formBuilder.AddComponentParameter(4, "Class", "flex-1");
                formBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(columnBuilder =>
                {
                    columnBuilder.OpenComponent<AddPrimitiveDataType>(0);
                    columnBuilder.AddComponentParameter(1, "Localizer", (IStringLocalizer)_localizer);
                    columnBuilder.AddComponentParameter(2, "Column", column);
                    columnBuilder.AddComponentParameter(3, "AddMode", false);
                    columnBuilder.AddComponentParameter(4, "Row", currentRow);
                    columnBuilder.AddComponentParameter(5, "RowChanged", EventCallback.Factory.Create<RowValueApiRequest>(this, value => currentRow = value));
                    columnBuilder.AddComponentReferenceCapture(6, value => AddPrimitiveDataTypeRef = (AddPrimitiveDataType)value);
                    columnBuilder.CloseComponent();
                }));
                formBuilder.CloseComponent();
            }

            formBuilder.OpenComponent<DrasalixFormField>(6);
            formBuilder.AddComponentParameter(7, "Class", "flex-1");
            formBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(buttonFieldBuilder =>
            {
                buttonFieldBuilder.OpenComponent<MudButton>(0);
                buttonFieldBuilder.AddComponentParameter(1, "Variant", Variant.Filled);
                buttonFieldBuilder.AddComponentParameter(2, "Color", Color.Warning);
                buttonFieldBuilder.AddComponentParameter(3, "FullWidth", true);
                // A plain button, not a submit button, so clicking does not submit the form and
                // EditRow runs its own validation.
                buttonFieldBuilder.AddComponentParameter(4, "ButtonType", ButtonType.Button);
                buttonFieldBuilder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EditRow));
                buttonFieldBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.OpenComponent<MudIcon>(0);
                    buttonBuilder.AddComponentParameter(1, "Icon", DrasalixIcons.Edit);
                    buttonBuilder.CloseComponent();

                    buttonBuilder.OpenComponent<MudText>(2);
                    buttonBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(0, _localizer["Edit"].Value);
                    }));
                    buttonBuilder.CloseComponent();
                }));
                buttonFieldBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();
        }));
        // Captures the MudForm instance that EditRow validates; it is set once the form has
        // rendered.
        builder.AddComponentReferenceCapture(7, value => _form = (MudForm)value);
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Builds the editable request from the journal id, the active version id and the current
        // row.
        _editJournalRowApiRequest = _journalRowsMapper.Map(JournalId, ActiveVersion.Id, JournalRow);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Registering only on the first render keeps exactly one handler per component instance.
        if (firstRender)
        {
            _registration = _navigationManager.RegisterLocationChangingHandler(OnLocationChangingHandler);
        }
    }

    /// <summary>
    /// Lets the parent turn off the leave prompt, for example just before it navigates away after a
    /// successful save. No re-render is triggered.
    /// </summary>
    public void DisableIsTouched()
    {
        _isTouched = false;
    }

    private async Task EditRow()
    {
        // Validate raises IsValidChanged, which updates _isFormValid before the check below.
        await _form.Validate();
        if (!_isFormValid)
        {
            return;
        }

        // Only a valid form reaches the parent; an invalid one leaves the field errors on screen.
        await OnValidSubmit.InvokeAsync(_editJournalRowApiRequest);
    }

    private async ValueTask OnLocationChangingHandler(LocationChangingContext locationChangingContext)
    {
        if (_isTouched)
        {
            // Navigations that carry the history state "IgnoreConfirmation" skip the dialog even
            // when the form is touched.
            if (locationChangingContext?.HistoryEntryState != "IgnoreConfirmation")
            {
                bool leavePage = await ShowLeaveFormConfirmDialog();

                if (!leavePage)
                {
                    // Cancels the navigation when the user declines the dialog; an untouched form
                    // never gets here.
                    locationChangingContext?.PreventNavigation();
                }
            }
        }

        await ValueTask.CompletedTask;
    }

    private async Task<bool> ShowLeaveFormConfirmDialog()
    {
        string title = _localizer["Leaving confirmation"];
        string content = _localizer["The form has been changed, and leaving will lead to lost entered data. Are you sure to leave?"];
        // Resolves to true when the user confirms with the localized "Yes" button, meaning
        // navigation may go on.
        return await ConfirmDialog.Create(_dialogService, title, content, Color.Success, _localizer["Yes"]);
    }

    /// <summary>
    /// The literal "Reason" fills the {0} placeholder of the localized template.
    /// </summary>
    private string GetRequiredReasonErrorMessage() => _localizer["Please select a value for '{0}'.", "Reason"];

    public void Dispose()
    {
        // Unregisters the location-changing handler so it stops prompting once the component is
        // gone.
        _registration?.Dispose();
    }
}
