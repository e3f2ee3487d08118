/*
 * A Blazor form input that lets the user pick a group from an autocomplete and reports the choice
 * both as a group id and as the group object. On initialization it loads the group list once
 * through the groups manager, then preselects a group by the Value id or, failing that, by Name.
 * Searches filter that cached list in memory. A selection updates Value and Group, raises both
 * change callbacks, and then notifies the cascaded EditContext so the field's validation messages
 * show under the input.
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

using Application.Groups;

using Infrastructure.Groups;

using Helpers;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

using Microsoft.Extensions.Localization;

using MudBlazor;

public class GroupInput : CancelableComponent
{
    /// <summary>
    /// Identifies the bound form field for validation lookups and change notifications; it stays
    /// default unless ValueExpression is supplied.
    /// </summary>
    private FieldIdentifier _field;
    /// <summary>
    /// Cache filled once in ConfigureSelectedGroup; until then it is empty, so searches return no
    /// items.
    /// </summary>
    private IReadOnlyList<GroupResponse> _groups = new List<GroupResponse>();

    [CascadingParameter] public EditContext EditContext { get; set; }

    [Parameter] public bool Required { get; set; } = false;
    [Parameter] public string Label { get; set; } = default!;
    [Parameter] public Guid? Value { get; set; } = default!;
    [Parameter] public bool ReadOnly { get; set; } = default!;
    [Parameter] public string Class { get; set; } = "";
    [Parameter] public EventCallback<Guid> ValueChanged { get; set; }

    [Parameter] public string? Name { get; set; } = default!;
    [Parameter] public GroupResponse? Group { get; set; } = default!;
    [Parameter] public EventCallback<GroupResponse?> GroupChanged { get; set; } = default!;

    [Parameter] public Expression<Func<Guid>>? ValueExpression { get; set; }

    [Inject] private IStringLocalizer<GroupInput> _localizer { get; set; } = default!;
    [Inject] private GroupsManager _groupsManager { get; set; } = default!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Outside a form there is no EditContext, and the empty array keeps the error state off.
        var validationMessages = EditContext?.GetValidationMessages(_field) ?? Array.Empty<string>();

        builder.OpenComponent<MudAutocomplete<GroupResponse>>(0);
        builder.AddComponentParameter(1, "Required", Required);
        builder.AddComponentParameter(2, "ReadOnly", ReadOnly);
        builder.AddComponentParameter(3, "Error", EditContext is not null && validationMessages.Any());
        // Multiple messages are joined with semicolons, so "Required" and "Too long" become
        // "Required;Too long".
        builder.AddComponentParameter(4, "ErrorText", string.Join(";", validationMessages));
        builder.AddComponentParameter(5, "Value", Group);
        // Selections go through UpdateValue rather than only setting Group, so the id, both
        // callbacks and validation stay in step.
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<GroupResponse?>(this, UpdateValue));
        builder.AddComponentParameter(7, "Label", Label);
        builder.AddComponentParameter(8, "Variant", Variant.Outlined);
        builder.AddComponentParameter(9, "Margin", Margin.Dense);
        builder.AddComponentParameter(10, "Clearable", true);
        builder.AddComponentParameter(11, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<GroupResponse>>>(Search));
        // Clearing the text resets the selection, which reaches UpdateValue with null.
        builder.AddComponentParameter(12, "ResetValueOnEmptyText", true);
        builder.AddComponentParameter(13, "ToStringFunc", new Func<GroupResponse?, string>(group => group?.Name ?? string.Empty));
        builder.AddComponentParameter(14, "Class", Class);
        builder.AddAttribute(15, "NoItemsTemplate", (RenderFragment)(noItemsBuilder =>
        {
            noItemsBuilder.OpenComponent<MudText>(16);
            noItemsBuilder.AddComponentParameter(17, "Align", Align.Center);
            noItemsBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(19, (string)_localizer["No groups found"]);
            }));
            noItemsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        if (ValueExpression is not null)
        {
            // Without a ValueExpression, _field is left at its default.
            _field = FieldIdentifier.Create(ValueExpression);
        }

        await ConfigureSelectedGroup();
    }

    private async Task ConfigureSelectedGroup()
    {
        _groups = await _groupsManager.GetAll(CancellationToken);

        // A real id takes precedence over Name, and Guid.Empty counts as no selection; if the id
        // or name matches no loaded group, Group becomes null.
        if (Value is not null && Value != Guid.Empty)
        {
            Group = _groups.FirstOrDefault(group => group.Id == Value);
        }
        else if (!string.IsNullOrWhiteSpace(Name))
        {
            Group = _groups.FirstOrDefault(group => group.Name == Name);
        }
    }

    private async Task UpdateValue(GroupResponse? newGroup)
    {
        Group = newGroup;
        // A cleared selection maps to Guid.Empty, so Value always has a value when the callback
        // reads it.
        Value = newGroup?.Id ?? Guid.Empty;

        // The parent receives the id before the group object, and validation runs only after both
        // callbacks have completed.
        await ValueChanged.InvokeAsync(Value.Value);
        await GroupChanged.InvokeAsync(newGroup);
        EditContext?.NotifyFieldChanged(in _field);
    }

    private Task<IEnumerable<GroupResponse>> Search(string searchTerm, CancellationToken cancellationToken)
    {
        // A blank or whitespace-only term lists every cached group.
        if (string.IsNullOrWhiteSpace(searchTerm))
        {
            return Task.FromResult(_groups.AsEnumerable());
        }

        // The term is trimmed and matched as a case-insensitive substring of the name, so " lab "
        // matches "Chem Lab".
        return Task.FromResult(
            _groups.Where(x =>
                x.Name.Contains(searchTerm.Trim(), StringComparison.OrdinalIgnoreCase))
        );
    }
}
