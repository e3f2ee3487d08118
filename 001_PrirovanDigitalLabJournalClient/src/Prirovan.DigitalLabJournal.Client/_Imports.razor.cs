/*
 * Gathers the namespaces used across the client's components. It also declares a ComponentBase
 * subclass whose seven properties are marked [Inject], so the renderer fills them from the service
 * container when the component is created. The nullable annotations only affect compiler warnings;
 * they do not make the injection optional.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.AbstractExamples;
using Prirovan.DigitalLabJournal.Application.Devices;
using Prirovan.DigitalLabJournal.Application.DocumentNumbers;
using Prirovan.DigitalLabJournal.Application.Documents;
using Prirovan.DigitalLabJournal.Application.ElementTypes;
using Prirovan.DigitalLabJournal.Application.Elements;
using Prirovan.DigitalLabJournal.Application.Exports;
using Prirovan.DigitalLabJournal.Application.Helpers;
using Prirovan.DigitalLabJournal.Application.JournalTemplates;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Components.Steps;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages;
using Prirovan.DigitalLabJournal.Client.Pages.AdministrationPages.Configurations;
using Prirovan.DigitalLabJournal.Client.Pages.AdministrationPages.Devices;
using Prirovan.DigitalLabJournal.Client.Pages.AdministrationPages.DocumentNumbers;
using Prirovan.DigitalLabJournal.Client.Pages.AdministrationPages.ElementTypes;
using Prirovan.DigitalLabJournal.Client.Pages.Error;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Documents;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Elements;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Exports;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.JournalTemplates;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Versions;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.Client.Shared;
using Prirovan.DigitalLabJournal.Client.Widgets;
using Prirovan.DigitalLabJournal.Contracts.Localization;
using Prirovan.DigitalLabJournal.Client.Pages.Home;

namespace Prirovan.DigitalLabJournal.Client;

#region Injects
/// <summary>
/// Holds private injected services and renders no content of its own.
/// </summary>
public class _Imports : ComponentBase
{
    [Inject]
    NavigationHistory? _navigationHistory { get; set; }

    [Inject]
    NavigationManager? _navigationManager { get; set; }

    [Inject]
    ISnackbar? _snackbar { get; set; }

    [Inject]
    IDialogService? _dialogService { get; set; }

    /// <summary>
    /// Contracts.Services and Helpers are not imported above. They resolve relative to the
    /// enclosing Prirovan.DigitalLabJournal.Client namespace.
    /// </summary>
    [Inject]
    Contracts.Services.IBreadcrumbService? _breadcrumbService { get; set; }

    [Inject]
    Helpers.ClientNavigationUrls? _clientUrls { get; set; }

    /// <summary>
    /// Also resolved through the enclosing namespace, like the breadcrumb service and navigation
    /// URL helper above.
    /// </summary>
    [Inject]
    Contracts.Managers.IAppStateManager? _appStateManager { get; set; }
}
#endregion
