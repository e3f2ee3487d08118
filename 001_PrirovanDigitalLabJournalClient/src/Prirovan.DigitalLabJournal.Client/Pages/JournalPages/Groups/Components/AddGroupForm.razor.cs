/*
 * Renders a group-creation form bound to the AddGroupApiRequest parameter, with a department
 * picker, a group name box, a journal picker and a submit button. Choosing a department loads that
 * department's journals through the journals manager, clears any earlier journal selection and
 * enables the picker; clearing the department empties the list and disables the picker again. On
 * submit, the ids of the chosen journals are copied into the request before the request is handed
 * to the parent through OnSubmit, and every field edit is reported through
 * OnGroupApiRequestChanged. The parent can push API errors into the form or reset it through the
 * captured form reference, which exists only after the first render.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Departments;
using Prirovan.DigitalLabJournal.Application.Groups.AddGroups;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Components.Forms;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Journals;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Provider;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Groups.Components;

public class AddGroupForm : CancelableComponent
{
    #region Injects
    [Inject] private SnackbarManagerApiExceptionProvider _snackBarProvider { get; set; }
    [Inject] private JournalsManager _journalsManager { get; set; }
    [Inject] private IStringLocalizer<AddGroupPage> _localizer { get; set; }
    [Inject] private NavigationHistory _navigationHistory { get; set; }
    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private ISnackbar _snackbar { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject] private ClientNavigationUrls _clientUrls { get; set; }
    [Inject] private IAppStateManager _appStateManager { get; set; }

    /// <summary>
    /// Journals ticked in the journal list. The list's change callback replaces this field as a
    /// whole, and it is cleared whenever the department changes, so a selection never carries over
    /// to another department.
    /// </summary>
    private List<JournalResponse> _selectedJournals = new();
    /// <summary>
    /// Starts true so that no journal can be picked until a department has been chosen.
    /// </summary>
    private bool _isDisableSelectJournal = true;
    #endregion
    #region Parameters
    /// <summary>
    /// Receives the request after a valid submit, with JournalIds already filled from the current
    /// selection.
    /// </summary>
    [Parameter] public EventCallback<AddGroupApiRequest> OnSubmit { get; set; }
    #endregion

    /// <summary>
    /// Assigned by the reference capture at the end of BuildRenderTree and null until the form has
    /// rendered once. ApiExceptionFallback and ResetForm both dereference it, so they depend on
    /// that first render.
    /// </summary>
    private DrasalixForm<AddGroupApiRequest> _drasalixFormRef;

    /// <summary>
    /// Raised for each field change the form reports. It carries the same request instance that the
    /// inputs write into, not a snapshot.
    /// </summary>
    [Parameter]
    public EventCallback<AddGroupApiRequest> OnGroupApiRequestChanged { get; set; }

    /// <summary>
    /// The model is edited in place: the ValueChanged callbacks below write directly into its
    /// DepartmentId and Name.
    /// </summary>
    [Parameter]
    public AddGroupApiRequest AddGroupApiRequest { get; set; }

    [Parameter]
    public EventCallback<AddGroupApiRequest> AddGroupApiRequestChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        IStringLocalizer localizer = _localizer;

        builder.OpenComponent<DrasalixForm<AddGroupApiRequest>>(0);
        builder.AddComponentParameter(1, "FormModel", AddGroupApiRequest);
        builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create(this, OnValidSubmitHandler));
        builder.AddComponentParameter(3, "OnFieldChanged", EventCallback.Factory.Create<FieldChangedEventArgs>(this, OnFieldChangedHandler));
        builder.AddComponentParameter(4, "FormName", "AddJournalForm");
        builder.AddComponentParameter(5, "Localizer", localizer);
        builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenComponent<DrasalixFormField>(7);
            formBuilder.AddComponentParameter(8, "Class", "flex-1");
            formBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<DepartmentInput>(10);
                fieldBuilder.AddComponentParameter(11, "Label", (string)localizer["Department"]);
                fieldBuilder.AddComponentParameter(12, "Required", true);
                // DepartmentChanged delivers the whole department so that its Name can be used to
                // load journals. ValueChanged below stores only the department's Guid in the
                // request.
                fieldBuilder.AddComponentParameter(13, "DepartmentChanged", EventCallback.Factory.Create<DepartmentResponse>(this, DepartmentChangedHandler));
                fieldBuilder.AddComponentParameter(14, "Value", (Guid?)AddGroupApiRequest.DepartmentId);
                fieldBuilder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<Guid>(this, value => AddGroupApiRequest.DepartmentId = value));
                // ValueExpression identifies DepartmentId as the bound property, so the form's
                // validation can match messages for that property to this input.
                fieldBuilder.AddComponentParameter(16, "ValueExpression", (Expression<Func<Guid>>)(() => AddGroupApiRequest.DepartmentId));
                fieldBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(17, "\r\n\r\n    ");

            formBuilder.OpenComponent<DrasalixFormField>(18);
            formBuilder.AddComponentParameter(19, "Class", "flex-1");
            formBuilder.AddAttribute(20, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<MudTextField<string>>(21);
                // For points the text field at Name, so validation messages for Name are shown on
                // this input.
                fieldBuilder.AddComponentParameter(22, "For", (Expression<Func<string>>)(() => AddGroupApiRequest.Name));
                fieldBuilder.AddComponentParameter(23, "Label", (string)localizer["Group Name"]);
                fieldBuilder.AddComponentParameter(24, "Variant", Variant.Outlined);
                fieldBuilder.AddComponentParameter(25, "Margin", Margin.Dense);
                fieldBuilder.AddComponentParameter(26, "Class", "mud-input-required");
                fieldBuilder.AddComponentParameter(27, "Required", true);
                fieldBuilder.AddComponentParameter(28, "Value", AddGroupApiRequest.Name);
                fieldBuilder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => AddGroupApiRequest.Name = value));
                fieldBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(30, "\r\n    \r\n    ");

            formBuilder.OpenComponent<DrasalixFormField>(31);
            formBuilder.AddComponentParameter(32, "Class", "flex-1");
            formBuilder.AddAttribute(33, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<AddGroupJournalList>(34);
                // _journals is null before any department event and an empty list after the
                // department is cleared.
                fieldBuilder.AddComponentParameter(35, "Journals", _journals);
                fieldBuilder.AddComponentParameter(36, "GroupName", AddGroupApiRequest.Name);
                fieldBuilder.AddComponentParameter(37, "Localizer", localizer);
                fieldBuilder.AddComponentParameter(38, "IsDisable", _isDisableSelectJournal);
                fieldBuilder.AddComponentParameter(39, "SelectedJournals", _selectedJournals);
                // The callback swaps in the list it receives instead of editing the existing one.
                // OnValidSubmitHandler reads whichever list is held at submit time.
                fieldBuilder.AddComponentParameter(40, "SelectedJournalsChanged", EventCallback.Factory.Create<List<JournalResponse>>(this, value => _selectedJournals = value));
                fieldBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(41, "\r\n\r\n    ");

            formBuilder.OpenComponent<DrasalixFormField>(42);
            formBuilder.AddComponentParameter(43, "Class", "flex-1");
            formBuilder.AddAttribute(44, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<MudButton>(45);
                fieldBuilder.AddComponentParameter(46, "Variant", Variant.Filled);
                fieldBuilder.AddComponentParameter(47, "ButtonType", ButtonType.Submit);
                fieldBuilder.AddComponentParameter(48, "Color", Color.Success);
                fieldBuilder.AddComponentParameter(49, "FullWidth", true);
                fieldBuilder.AddAttribute(50, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.OpenComponent<MudText>(51);
                    buttonBuilder.AddAttribute(52, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(53, (string)localizer["Add"]);
                    }));
                    buttonBuilder.CloseComponent();
                }));
                fieldBuilder.CloseComponent();
            }));
            formBuilder.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(54, value => _drasalixFormRef = (DrasalixForm<AddGroupApiRequest>)value);
        builder.CloseComponent();
    }

    private async Task OnValidSubmitHandler()
    {
        // For example, two selected journals with ids A and B give JournalIds [A, B]. With nothing
        // selected, JournalIds becomes an empty list rather than null.
        AddGroupApiRequest.JournalIds = _selectedJournals.Select(x => x.Id).ToList();
        await OnSubmit.InvokeAsync(AddGroupApiRequest);
    }

    private void OnFieldChangedHandler(FieldChangedEventArgs obj)
    {
        // Forwards the whole request rather than the changed field, so the parent sees the latest
        // Name and DepartmentId together.
        OnGroupApiRequestChanged.InvokeAsync(AddGroupApiRequest);
    }

    private List<JournalResponse>? _journals = null;

    private async Task DepartmentChangedHandler(DepartmentResponse? obj)
    {
        // A cleared department resets the picker to empty and disabled, so no stale journals
        // remain selectable.
        if (obj == null)
        {
            _journals = [];
            _selectedJournals = [];
            _isDisableSelectJournal = true;
        }
        else
        {
            // Queries journals by the department's Name, not its id, and passes the component's
            // CancellationToken. If the call throws, the lines below do not run, and the previous
            // list, selection and enabled state remain.
            _journals = await _journalsManager.GetAll([], null, obj.Name, CancellationToken);
            _selectedJournals = [];
            _isDisableSelectJournal = false;
        }
    }
    /// <summary>
    /// Reports an API failure in two places: as field-level errors inside the form and as a
    /// snackbar message.
    /// </summary>
    public void ApiExceptionFallback(ApiErrorResponse apiErrorResponse)
    {
        _drasalixFormRef.PopulateFormErrors(apiErrorResponse);
        _snackBarProvider.ShowError(apiErrorResponse);
    }

    /// <summary>
    /// Delegates to the form's own reset; the selected journals and the loaded journal list are
    /// left as they are.
    /// </summary>
    public void ResetForm()
    {
        _drasalixFormRef.ResetForm();
    }
}
