/*
 * Code-behind for a Blazor component that shows a journal column of a system datatype. It takes a
 * localizer and the column description as parameters. Both start as null!, so the parent is
 * expected to set them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Enums;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.Client.Components.Datatypes.SystemTypes.DisplayTemplates;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Components.Datatypes;

public partial class DisplaySystemDatatype
{

    [Parameter]
    public IStringLocalizer Localizer { get; set; } = null!;

    [Parameter]
    public JournalColumnResponse Column { get; set; } = null!;
}
