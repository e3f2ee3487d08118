/*
 * Backs a group-editing form. On start it loads the journals of the department named by
 * DepartmentName and preselects those whose ids are already in the request. A department change
 * reloads the list and clears the selection. On a valid submit it writes the chosen journal ids
 * into the request and raises OnSubmit. A parent can call ApiExceptionFallback and ResetForm after
 * a failed or finished save.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Departments;
using Prirovan.DigitalLabJournal.Application.Groups.EditGroup;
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
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Groups.Components;

public partial class EditGroupForm : CancelableComponent
{
    [Inject] private SnackbarManagerApiExceptionProvider _snackBarProvider { get; set; }
    [Inject] private JournalsManager _journalsManager { get; set; }
    [Inject] private IStringLocalizer<EditGroupPage> _localizer { get; set; }

    [Parameter] public EventCallback<EditGroupApiRequest> OnSubmit { get; set; }

    [Parameter] public EventCallback<EditGroupApiRequest> OnGroupApiRequestChanged { get; set; }

    [Parameter] public EditGroupApiRequest EditGroupApiRequest { get; set; }

    [Parameter] public EventCallback<EditGroupApiRequest> EditGroupApiRequestChanged { get; set; }

    [Parameter] public string DepartmentName { get; set; }

    private DrasalixForm<EditGroupApiRequest> _drasalixFormRef;
    private AddGroupJournalList _addGroupJournalListRef;
    private List<JournalResponse> _journals;
    private List<JournalResponse> _selectedJournals = [];
    private bool _isDisableSelectJournal = true;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Selection is enabled before the journal list is awaited, so it is usable while the load
        // runs.
        _isDisableSelectJournal = false;
        _journals = await _journalsManager.GetAll([], null, DepartmentName, CancellationToken);
        // Preselects journals from the request's ids, and requires EditGroupApiRequest.JournalIds
        // to be non-null. For example, ids {2, 5} against loaded journals 1, 2 and 3 select only
        // journal 2. Ids outside this department's list are dropped.
        _selectedJournals = _journals.Where(x => EditGroupApiRequest.JournalIds.Contains(x.Id)).ToList();
    }

    private async Task DepartmentChangedHandler(DepartmentResponse obj)
    {
        // A cleared department empties both lists and disables selection. A new department still
        // clears the selection, because the old picks belong to the previous department's
        // journals.
        if (obj is null)
        {
            _journals = [];
            _selectedJournals = [];
            _isDisableSelectJournal = true;
        }
        else
        {
            _journals = await _journalsManager.GetAll([], null, obj.Name, CancellationToken);
            _selectedJournals = [];
            _isDisableSelectJournal = false;
        }
    }

    private async Task OnValidSubmitHandler()
    {
        // JournalIds is replaced wholly from the current selection, so the request only holds the
        // final ids at submit time.
        EditGroupApiRequest.JournalIds = _selectedJournals.Select(x => x.Id).ToList();
        await OnSubmit.InvokeAsync(EditGroupApiRequest);
    }

    private void OnFieldChangedHandler(FieldChangedEventArgs obj)
    {
        // The callback is started but not awaited, so field edits do not wait for the parent's
        // handler.
        OnGroupApiRequestChanged.InvokeAsync(EditGroupApiRequest);
    }

    public void ApiExceptionFallback(ApiErrorResponse apiErrorResponse)
    {
        // Puts the server's errors onto the form fields and also shows them as a snackbar. The
        // form reference must already be set, so this applies only after the form has rendered.
        _drasalixFormRef.PopulateFormErrors(apiErrorResponse);
        _snackBarProvider.ShowError(apiErrorResponse);
    }

    public void ResetForm()
    {
        _drasalixFormRef.ResetForm();
    }
}
