/*
 * Supplies the title text for the group edit header. GetGroupName wraps the group name in single
 * quotes for display.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Groups.Components;

public partial class EditGroupHeader
{
    [Inject] private IStringLocalizer<EditGroupPage> _localizer { get; set; }

    [Parameter] public string GroupName { get; set; }

    private string GetGroupName()
    {
        // A null or empty name gives an empty string rather than a bare pair of quotes, so "Lab A"
        // becomes "'Lab A'".
        if (string.IsNullOrEmpty(GroupName))
        {
            return string.Empty;
        }

        return $"'{GroupName}'";
    }
}
