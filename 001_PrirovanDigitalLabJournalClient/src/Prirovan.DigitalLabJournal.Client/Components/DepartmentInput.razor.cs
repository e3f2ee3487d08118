/*
 * A Blazor input that lets the user pick a department from an autocomplete and reports the choice
 * back both as an id and as the department object. On initialization it loads the department list
 * through the departments manager, then resolves the starting selection from the Value id or,
 * failing that, from the Name text. BuildRenderTree emits a MudAutocomplete whose search filters
 * that cached list in memory. Each selection flows through UpdateValue to the two callbacks and
 * then to the cascading EditContext, whose validation messages for the bound field are shown as
 * error text.
 */
namespace Prirovan.DigitalLabJournal.Client.Components;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Contracts.Managers;
using Contracts.Services;

using Client.Services;

using Application.Departments;

using Infrastructure.Departments;

using Helpers;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

using Microsoft.Extensions.Localization;

using MudBlazor;

public class DepartmentInput : CancelableComponent
{
    /// <summary>
    /// Set only when ValueExpression is supplied; otherwise it stays the default identifier, and
    /// validation lookups and change notifications use that default.
    /// </summary>
    private FieldIdentifier _field;
    /// <summary>
    /// Starts as an empty list rather than null, so the autocomplete renders before loading
    /// finishes; the progress indicator shows only if _departments is null.
    /// </summary>
    private IReadOnlyList<DepartmentResponse> _departments = new List<DepartmentResponse>();

    [CascadingParameter] public EditContext? EditContext { get; set; }

    [Parameter] public bool Required { get; set; } = false;
    [Parameter] public string? Label { get; set; } = default!;
    [Parameter] public Guid? Value { get; set; } = default!;
    [Parameter] public bool ReadOnly { get; set; } = default!;
    [Parameter] public string Class { get; set; } = "";
    [Parameter] public EventCallback<Guid> ValueChanged { get; set; }

    [Parameter] public string? Name { get; set; } = default!;
    [Parameter] public DepartmentResponse? Department { get; set; } = default!;
    [Parameter] public EventCallback<DepartmentResponse?> DepartmentChanged { get; set; } = default!;

    [Parameter] public Expression<Func<Guid>>? ValueExpression { get; set; }

    [Inject] private IStringLocalizer<DepartmentInput> _localizer { get; set; } = default!;
    [Inject] private DepartmentsManager _departmentsManager { get; set; } = default!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_departments is not null)
        {
            // With no EditContext the empty array keeps Error false and ErrorText empty.
            var validationMessages = EditContext?.GetValidationMessages(_field) ?? Array.Empty<string>();

            builder.OpenComponent<MudAutocomplete<DepartmentResponse>>(0);
            builder.AddComponentParameter(1, "ReadOnly", ReadOnly);
            builder.AddComponentParameter(2, "Error", EditContext is not null && validationMessages.Any());
            builder.AddComponentParameter(3, "ErrorText", string.Join(";", validationMessages));
            builder.AddComponentParameter(4, "Value", Department);
            // Created with this component as receiver, so the component re-renders after
            // UpdateValue completes.
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<DepartmentResponse?>(this, UpdateValue));
            builder.AddComponentParameter(6, "Label", Label);
            builder.AddComponentParameter(7, "Variant", Variant.Outlined);
            builder.AddComponentParameter(8, "Margin", Margin.Dense);
            builder.AddComponentParameter(9, "Clearable", true);
            // Searches run against the cached _departments list, not the server.
            builder.AddComponentParameter(10, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<DepartmentResponse>>>(Search));
            builder.AddComponentParameter(11, "ResetValueOnEmptyText", true);
            // A null department shows as empty text.
            builder.AddComponentParameter(12, "ToStringFunc", new Func<DepartmentResponse?, string>(department => department?.Name ?? string.Empty));
            // For example, Required with Class "w-100" gives "mud-input-required w-100".
            builder.AddComponentParameter(13, "Class", Required ? "mud-input-required " + Class : Class);
            builder.AddAttribute(14, "NoItemsTemplate", (RenderFragment)(noItemsBuilder =>
            {
                noItemsBuilder.OpenComponent<MudText>(15);
                noItemsBuilder.AddComponentParameter(16, "Align", Align.Center);
                noItemsBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(18, (string)_localizer["No departments found"]);
                }));
                noItemsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudProgressCircular>(19);
        builder.AddComponentParameter(20, "Color", Color.Info);
        builder.AddComponentParameter(21, "Indeterminate", true);
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        if (ValueExpression is not null)
        {
            // Ties validation messages and change notifications to the model property the parent
            // bound.
            _field = FieldIdentifier.Create(ValueExpression);
        }

        await ConfigureSelectedDepartment();
    }

    private async Task ConfigureSelectedDepartment()
    {
        // The list is kept for Search and for resolving the initial selection below.
        _departments = await _departmentsManager.GetAll(false, CancellationToken);

        // The id wins over Name; Guid.Empty counts as no selection.
        if (Value is not null && Value != Guid.Empty)
        {
            Department = _departments.FirstOrDefault(department => department.Id == Value);
        }
        else if (!string.IsNullOrWhiteSpace(Name))
        {
            // Case-sensitive substring test taking the first match in list order, so Name "Lab"
            // selects "Lab A" when it precedes "Lab B".
            Department = _departments.FirstOrDefault(department => department.Name.Contains(Name));
        }
    }

    private async Task UpdateValue(DepartmentResponse? newDepartment)
    {
        Department = newDepartment;
        // Clearing the field yields Guid.Empty, so Value always has a value when it is passed to
        // ValueChanged below.
        Value = newDepartment?.Id ?? Guid.Empty;

        await ValueChanged.InvokeAsync(Value.Value);
        await DepartmentChanged.InvokeAsync(newDepartment);
        // Runs last, after both callbacks, so the EditContext is told about the change only once
        // the parent has been notified.
        EditContext?.NotifyFieldChanged(in _field);
    }

    private Task<IEnumerable<DepartmentResponse>> Search(string searchTerm, CancellationToken cancellationToken)
    {
        // A blank term returns the whole list, so opening the dropdown shows every loaded
        // department.
        if (string.IsNullOrWhiteSpace(searchTerm))
        {
            return Task.FromResult(_departments.AsEnumerable());
        }

        // The term is trimmed and matched case-insensitively as a substring, so " lab " matches
        // "Central Laboratory".
        return Task.FromResult(
            _departments.Where(x =>
                x.Name.Contains(searchTerm.Trim(), StringComparison.OrdinalIgnoreCase))
        );
    }
}
