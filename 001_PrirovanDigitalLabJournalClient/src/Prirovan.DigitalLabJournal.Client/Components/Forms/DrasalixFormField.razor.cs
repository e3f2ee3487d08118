/*
 * Wraps arbitrary child content in a div that carries the caller's Class, and inside it a flat
 * MudPaper with the fixed classes "mb-2 form-field-wrapper". This gives each form field the same
 * outer container and spacing while the caller controls the outer styling.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.CompilerServices;
using System;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions;
using Prirovan.DigitalLabJournal.Application.Enums;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Components.Datatypes;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;
using _Imports = Prirovan.DigitalLabJournal.Client._Imports;
using MudBlazor;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.CrossCutting.Exceptions;
using Prirovan.DigitalLabJournal.CrossCutting.Extensions;
namespace Prirovan.DigitalLabJournal.Client.Components.Forms;

public class DrasalixFormField : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Inject]
    private NavigationHistory _navigationHistory { get; set; } = default!;

    [Inject]
    private NavigationManager _navigationManager { get; set; } = default!;

    [Inject]
    private ISnackbar _snackbar { get; set; } = default!;

    [Inject]
    private IDialogService _dialogService { get; set; } = default!;

    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; } = default!;

    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; } = default!;

    [Inject]
    private IAppStateManager _appStateManager { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenElement(0, "div");
        // A null Class leaves the class attribute off the div entirely.
        __builder.AddAttribute(1, "class", Class);
        __builder.AddAttribute(2, "b-stgjtnzg4k");
        __builder.OpenComponent<MudPaper>(3);
        // Elevation 0 renders the paper without a shadow, so only the wrapper classes shape its
        // look; "mb-2" adds a small bottom margin between stacked fields.
        __builder.AddComponentParameter(4, "Elevation", (System.Int32)(0));
        __builder.AddComponentParameter(5, "Class", (System.String)("mb-2 form-field-wrapper"));
        __builder.AddAttribute(6, "ChildContent", (RenderFragment)((__builder2) => {
            // A null ChildContent renders an empty paper.
            __builder2.AddContent(7, ChildContent);
            ;
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
