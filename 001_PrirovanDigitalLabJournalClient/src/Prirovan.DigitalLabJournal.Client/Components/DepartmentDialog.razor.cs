/*
 * Lets the user pick a person from a list of departments, using a MudBlazor dialog with two
 * autocomplete fields. The first field narrows the departments by name. The second searches users
 * in the chosen department, or in all departments when none is chosen. Choosing a user closes the
 * dialog at once with that user as its result. The static Create methods pass the department list
 * in as a dialog parameter, await the outcome and turn a cancel or empty result into null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Departments;
using Prirovan.DigitalLabJournal.Application.Users;
using Prirovan.DigitalLabJournal.Client.Components.Forms;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Components;

public class DepartmentDialog() : CancelableComponent
{
    [Inject] private IStringLocalizer<DepartmentDialog> _localizer { get; set; } = null!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = null!;
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private ISnackbar _snackbar { get; set; } = null!;
    [Inject] private IDialogService _dialogService { get; set; } = null!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = null!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = null!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = null!;

    /// <summary>
    /// Set only by the department field's ValueChanged callback, and read by DepartmentUserSearch
    /// to decide which users to offer; null means users from every department are searched.
    /// </summary>
    private DepartmentResponse? _selectedDepartment;
    private DepartmentUserResponse? _selectedDepartmentUser;

    /// <summary>
    /// Cascaded in by the MudBlazor dialog host; SelectedDepartmentUserChangedHandler uses it to
    /// end the dialog with a result.
    /// </summary>
    [CascadingParameter] public MudDialogInstance MudDialog { get; set; } = null!;
    /// <summary>
    /// Filled through GetDialogParameter when Create opens the dialog; both search functions read
    /// it directly.
    /// </summary>
    [Parameter] public List<DepartmentResponse> Departments { get; set; } = null!;

    /// <summary>
    /// Builds the markup by hand instead of from Razor, so the sequence numbers are fixed
    /// constants; Blazor diffs by them, so each one must stay tied to its call site and not be
    /// computed or reused.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<MudBlazor.MudDialog>(1);
        builder.AddComponentParameter(2, "DefaultFocus", DefaultFocus.Element);
        // The title is rendered through TitleContent, which is why Create passes an empty string
        // as the dialog title.
        builder.AddComponentParameter(3, "TitleContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.OpenComponent<MudText>(4);
            titleBuilder.AddComponentParameter(5, "Typo", Typo.h6);
            titleBuilder.AddComponentParameter(6, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(7, _localizer["Please choose a user"].Value);
            }));
            titleBuilder.CloseComponent();
        }));
        builder.AddComponentParameter(8, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<DrasalixFormField>(9);
            contentBuilder.AddComponentParameter(10, "Class", "flex-1");
            contentBuilder.AddComponentParameter(11, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<MudAutocomplete<DepartmentResponse>>(12);
                fieldBuilder.AddComponentParameter(13, "Label", "Department");
                fieldBuilder.AddComponentParameter(14, "Variant", Variant.Outlined);
                fieldBuilder.AddComponentParameter(15, "Margin", Margin.Dense);
                fieldBuilder.AddComponentParameter(16, "Clearable", true);
                fieldBuilder.AddComponentParameter(17, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<DepartmentResponse>>>(DepartmentSearch));
                // With this on, clearing the text resets the value to null, so _selectedDepartment
                // goes back to null and the user search widens to all departments.
                fieldBuilder.AddComponentParameter(18, "ResetValueOnEmptyText", true);
                fieldBuilder.AddComponentParameter(19, "ToStringFunc", new Func<DepartmentResponse?, string>(department => department?.Name ?? string.Empty));
                fieldBuilder.AddComponentParameter(20, "Value", _selectedDepartment);
                // The callback is bound to this component, so after the field is stored the dialog
                // re-renders with the new department.
                fieldBuilder.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<DepartmentResponse>(this, value => _selectedDepartment = value));
                fieldBuilder.AddComponentParameter(22, "NoItemsTemplate", (RenderFragment)(noItemsBuilder =>
                {
                    noItemsBuilder.OpenComponent<MudText>(23);
                    noItemsBuilder.AddComponentParameter(24, "Align", Align.Center);
                    noItemsBuilder.AddComponentParameter(25, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(26, _localizer["No departments found"].Value);
                    }));
                    noItemsBuilder.CloseComponent();
                }));
                fieldBuilder.CloseComponent();
            }));
            contentBuilder.CloseComponent();

            contentBuilder.OpenComponent<DrasalixFormField>(28);
            contentBuilder.AddComponentParameter(29, "Class", "flex-1");
            contentBuilder.AddComponentParameter(30, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<MudAutocomplete<DepartmentUserResponse>>(31);
                fieldBuilder.AddComponentParameter(32, "Value", _selectedDepartmentUser);
                // Unlike the department field, picking here does not just store a value: the
                // handler closes the whole dialog.
                fieldBuilder.AddComponentParameter(33, "ValueChanged", EventCallback.Factory.Create<DepartmentUserResponse>(this, SelectedDepartmentUserChangedHandler));
                fieldBuilder.AddComponentParameter(34, "Label", "User");
                fieldBuilder.AddComponentParameter(35, "Variant", Variant.Outlined);
                fieldBuilder.AddComponentParameter(36, "Margin", Margin.Dense);
                fieldBuilder.AddComponentParameter(37, "Clearable", true);
                fieldBuilder.AddComponentParameter(38, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<DepartmentUserResponse>>>(DepartmentUserSearch));
                fieldBuilder.AddComponentParameter(39, "ResetValueOnEmptyText", true);
                fieldBuilder.AddComponentParameter(40, "ToStringFunc", new Func<DepartmentUserResponse?, string>(departmentUser =>
                    departmentUser is null ? string.Empty : departmentUser.FullName + " (" + departmentUser.Email + ")"));
                fieldBuilder.AddComponentParameter(41, "NoItemsTemplate", (RenderFragment)(noItemsBuilder =>
                {
                    noItemsBuilder.OpenComponent<MudText>(42);
                    noItemsBuilder.AddComponentParameter(43, "Align", Align.Center);
                    noItemsBuilder.AddComponentParameter(44, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(45, _localizer["No users found"].Value);
                    }));
                    noItemsBuilder.CloseComponent();
                }));
                fieldBuilder.CloseComponent();
            }));
            contentBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Any value change ends the dialog, including a clear to null, and Create turns that null into
    /// a null return.
    /// </summary>
    private void SelectedDepartmentUserChangedHandler(DepartmentUserResponse departmentUser)
    {
        MudDialog.Close(departmentUser);
    }

    /// <summary>
    /// Filters the in-memory Departments list and wraps the result in an already completed task;
    /// the cancellation token is not consulted.
    /// </summary>
    private Task<IEnumerable<DepartmentResponse>> DepartmentSearch(string searchTerm, CancellationToken cancellationToken)
    {
        // A blank or whitespace-only term lists every department, so opening the dropdown without
        // typing shows them all.
        if (string.IsNullOrWhiteSpace(searchTerm))
            return Task.FromResult(Departments.AsEnumerable());

        // The term is trimmed and matched as a case-insensitive substring, so "  chem " matches a
        // department named "Chemistry".
        return Task.FromResult(Departments.Where(x => x.Name.Contains(searchTerm.Trim(), StringComparison.OrdinalIgnoreCase)));
    }

    private Task<IEnumerable<DepartmentUserResponse>> DepartmentUserSearch(string searchTerm, CancellationToken cancellationToken)
    {
        // The blank-term branch and the typed-term branch do not filter on the same rule: only the
        // typed-term branch drops users whose Email is null.
        if (string.IsNullOrWhiteSpace(searchTerm))
            return Task.FromResult((_selectedDepartment?.Users ?? Departments?.SelectMany(x => x.Users))!);

        // If _selectedDepartment or its Users is null, the null-conditional chain gives null and
        // the ?? falls back to searching every department's users. A user matches when the trimmed
        // term appears in either FullName or Email, ignoring case.
        return Task.FromResult((_selectedDepartment?.Users?.Where(x => x.Email is not null && (x.FullName.Contains(searchTerm.Trim(), StringComparison.OrdinalIgnoreCase) || x.Email.Contains(searchTerm.Trim(), StringComparison.OrdinalIgnoreCase)))
            ?? Departments.SelectMany(x => x.Users).Where(x => x.Email is not null && (x.FullName.Contains(searchTerm.Trim(), StringComparison.OrdinalIgnoreCase) || x.Email.Contains(searchTerm.Trim(), StringComparison.OrdinalIgnoreCase))))!);
    }

    /// <summary>
    /// Convenience overload that takes the dialog options from the GetDefaultDialogOption
    /// extension.
    /// </summary>
    public static async Task<DepartmentUserResponse?> Create(IDialogService dialogService, List<DepartmentResponse> departments)
    {
        var options = dialogService.GetDefaultDialogOption();

        return await Create(dialogService, departments, options);
    }

    /// <summary>
    /// Shows the dialog and awaits it until it closes, either through a user pick or a cancel.
    /// </summary>
    public static async Task<DepartmentUserResponse?> Create(IDialogService dialogService, List<DepartmentResponse> departments, DialogOptions options)
    {
        var parameters = GetDialogParameter(departments);
        var dialog = await dialogService.ShowAsync<DepartmentDialog>(string.Empty, parameters, options);

        var result = await dialog.Result;
        // A cancel, or a close with null data from clearing the user field, both give null, so a
        // non-null return always means a user was picked.
        if (result!.Canceled || result.Data == null)
            return null;

        // The as cast gives null, not an exception, if the dialog closed with data of another
        // type.
        return result.Data as DepartmentUserResponse;
    }

    /// <summary>
    /// Uses the typed DialogParameters so the Departments property is named by expression rather
    /// than by a string.
    /// </summary>
    private static DialogParameters<DepartmentDialog> GetDialogParameter(List<DepartmentResponse> departments)
    {
        var parameter = new DialogParameters<DepartmentDialog>
        {
            { x => x.Departments, departments }
        };

        return parameter;
    }
}
