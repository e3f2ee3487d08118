/*
 * Shows journal rows as dictionaries and lets users with edit permission start editing a row. The
 * edit permission is read once at initialization. On each render, the visible rows are taken from
 * the offset that the pager handler sets, or all rows are shown when the pager is hidden. Edit
 * clicks and tooltips share one check, so a disabled row gets the restricted tooltip and its click
 * does nothing.
 */
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using PSC.Blazor.Components.BrowserDetect;
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.Users;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Common;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Tablegenerator.Components;

public partial class SmallRowsTable
{
    private bool _userHasAccessToEditRow;
    /// <summary>
    /// Offset of the first shown row; starts at zero.
    /// </summary>
    private int _skip;

    [Parameter] public bool ShowPager { get; set; } = true;
    [Parameter] public JournalVersionResponse JournalVersion { get; set; }
    [Parameter] public List<JournalRowResponse> JournalRows { get; set; }
    [Parameter] public EventCallback<Guid> OnEditRow { get; set; }
    [Parameter] public bool ShowActionColumn { get; set; }

    /// <summary>
    /// Recomputed on each access: every row is converted, then skipped and taken. For example, page
    /// 3 skips 20 and shows rows 21 to 30.
    /// </summary>
    private List<Dictionary<string, object>> _journalRows
       => JournalRows.Select(x => (Dictionary<string, object>)x.AsDictionary()).Skip(_skip).Take(_take).ToList();
    private int _journalRowsCount => JournalRows.Count;
    /// <summary>
    /// With the pager hidden, the take covers every row.
    /// </summary>
    private int _take => !ShowPager ? JournalRows.Count : _pageSize;
    private int _pageSize = 10;
    private int _currentPage = 1;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        var authState = await _authenticationStateProvider.GetAuthenticationStateAsync();
        _userHasAccessToEditRow = authState.User.HasPermission("Permissions.Rows.Edit");
    }

    private async Task PageChangedHandler(int pageNumber)
    {
        _currentPage = pageNumber;
        // For example, page 3 gives 10 * (3 - 1) = 20.
        _skip = _pageSize * (pageNumber - 1);
        await _jsRuntime.InvokeVoidAsync("scrollToTop");
    }

    private async Task OnEditClick(Dictionary<string, object> row)
    {
        if (CheckEditRowIsDisabled(row))
        {
            return;
        }

        var currentJournalVersionId = row.FirstOrDefault(o => o.Key.Equals("Id"));
        // A missing or unparsable "Id" leaves id as Guid.Empty, and that value is still passed to
        // the callback.
        Guid.TryParse(currentJournalVersionId.Value?.ToString(), out Guid id);
        await OnEditRow.InvokeAsync(id);
    }

    private string GetEditRowToolTipText(Dictionary<string, object> row)
    {
        if (CheckEditRowIsDisabled(row))
        {
            return _localizer["Only edit the last row of active version is allowed"];
        }

        return _localizer["Edit"];
    }

    private bool CheckEditRowIsDisabled(Dictionary<string, object> row)
    {
        // This flag stays false until OnInitializedAsync has read the authentication state.
        if (!_userHasAccessToEditRow)
        {
            return true;
        }

        var rowEditable = row.FirstOrDefault(o => o.Key.Equals("Editable"));
        // Only an explicit false disables the row; a missing or unparsable "Editable" value leaves
        // it editable.
        if (bool.TryParse(rowEditable.Value?.ToString(), out bool editable) && !editable)
        {
            return true;
        }

        return false;

    }

    #region Inject
    [Inject] private IJSRuntime _jsRuntime { get; set; }
    [Inject] private AuthenticationStateProvider _authenticationStateProvider { get; set; }
    [Inject] private IStringLocalizer<RowsPage> _localizer { get; set; }
    #endregion
}
