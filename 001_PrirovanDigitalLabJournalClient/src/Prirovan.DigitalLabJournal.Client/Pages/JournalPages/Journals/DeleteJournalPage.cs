/*
 * Loads one journal by the route id, then shows either a page-level error saying it cannot be
 * deleted or a delete form, and deletes it when the form submits. OnInitializedAsync fetches the
 * journal through the journals manager and sets the flags and dialog texts that BuildRenderTree
 * reads. It also sets the breadcrumbs and checks the View permission to decide whether to leave
 * the page after deletion. The form's submit callback runs HandleDeleteJournal, which deletes the
 * journal, shows a snackbar and disables the submit button.
 */
#pragma warning disable CA1506 // Avoid excessive class coupling
#pragma warning disable S107 // Methods should not have too many parameters
#pragma warning disable RCS1263 //Use overload 'ToString(string? format)' instead of only calling ToString().

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Journals;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals.Components;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals;

/// <summary>
/// Both policies must pass to reach the route: the general journals permission and the delete
/// permission.
/// </summary>
[Authorize(Policy = "Permissions.Journals")]
[Authorize(Policy = "Permissions.Journals.Delete")]
[Route("/journals/{JournalId:guid}/delete")]
public class DeleteJournalPage : CancelableComponent
{
    /// <summary>
    /// Stays null when the manager returns no journal, and then only the page title renders.
    /// </summary>
    private JournalResponse? _journal;
    /// <summary>
    /// Set from the View permission, because the journal list page requires that policy; without it
    /// the user stays on this page after a delete.
    /// </summary>
    private bool _redirectToJournalsPageAfterDelete;
    private bool _disableSubmitButton;
    private bool _showLockedInformation;
    private bool _showNotAllowedToDeleteErrorMessage;
    /// <summary>
    /// Set in the finally block, so it becomes true even when loading returns early or throws.
    /// </summary>
    private bool _isInitialized;
    /// <summary>
    /// These three texts stay empty unless the journal exists and is deletable, since
    /// ConfigureConfirmDialogMessages runs only on that path.
    /// </summary>
    private string _confirmDialogTitle = "";
    private string _confirmDialogContentMessage = "";
    private string _confirmDialogSuccessButtonText = "";

    [Inject]
    private AuthenticationStateProvider _authenticationStateProvider { get; set; } = default!;

    [Inject]
    private JournalsManager _journalsManager { get; set; } = default!;

    [Inject]
    private IStringLocalizer<DeleteJournalPage> _localizer { get; set; } = default!;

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

    #region Alternated Base Implementation

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Blazor can render while OnInitializedAsync is still awaiting; until the flag is set,
        // nothing is emitted, not even the title, so the form never shows with default flags.
        if (!_isInitialized)
        {
            return;
        }

        __builder.OpenComponent<PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(2, _localizer["Delete Journal"].Value);
        }));
        __builder.CloseComponent();

        if (_journal is null)
        {
            return;
        }

        // An undeletable journal gets only the error alert; returning here means the form, and
        // with it the submit button, is never rendered.
        if (_showNotAllowedToDeleteErrorMessage)
        {
            __builder.OpenComponent<MudAlert>(3);
            __builder.AddComponentParameter(4, "Severity", Severity.Error);
            __builder.AddAttribute(5, "ChildContent", (RenderFragment)(alertBuilder =>
            {
                alertBuilder.AddContent(6, _localizer["Journal with name '{0}' has row and cannot delete it.", _journal.Name].Value);
            }));
            __builder.CloseComponent();
            return;
        }

        __builder.OpenComponent<JournalOperationHeader>(7);
        __builder.AddComponentParameter(8, "Title", _localizer["Delete Journal {0}", _journal.Name].Value);
        __builder.CloseComponent();

        __builder.AddMarkupContent(9, "\r\n           ");

        __builder.OpenComponent<MudContainer>(10);
        __builder.AddComponentParameter(11, "MaxWidth", MaxWidth.Small);
        __builder.AddAttribute(12, "ChildContent", (RenderFragment)(containerBuilder =>
        {
            containerBuilder.OpenComponent<JournalOperationForm>(13);
            containerBuilder.AddComponentParameter(14, "Journal", _journal);
            // Creating the callback with this as receiver makes the page re-render after
            // HandleDeleteJournal finishes, so the disabled button state shows up.
            containerBuilder.AddComponentParameter(15, "OnSubmit", EventCallback.Factory.Create<JournalResponse>(this, HandleDeleteJournal));
            containerBuilder.AddComponentParameter(16, "DisableSubmitButton", _disableSubmitButton);
            containerBuilder.AddComponentParameter(17, "Localizer", (IStringLocalizer)_localizer);
            containerBuilder.AddComponentParameter(18, "SubmitButtonText", _localizer["Delete Journal"].Value);
            containerBuilder.AddComponentParameter(19, "SubmitButtonIcon", DrasalixIcons.Delete);
            containerBuilder.AddComponentParameter(20, "ShowLockedInformation", _showLockedInformation);
            containerBuilder.AddComponentParameter(21, "SubmitButtonColor", Color.Error);
            // The confirm dialog is always requested; its texts come from
            // ConfigureConfirmDialogMessages.
            containerBuilder.AddComponentParameter(22, "ShowConfirmDialogBeforeSubmit", true);
            containerBuilder.AddComponentParameter(23, "ConfirmDialogTitle", _confirmDialogTitle);
            containerBuilder.AddComponentParameter(24, "ConfirmDialogContentMessage", _confirmDialogContentMessage);
            containerBuilder.AddComponentParameter(25, "ConfirmDialogSuccessButtonText", _confirmDialogSuccessButtonText);
            containerBuilder.AddComponentParameter(26, "ConfirmDialogButtonColor", Color.Error);
            containerBuilder.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    #endregion

    [Parameter]
    public Guid JournalId { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Starts with only the Journals crumb; SetBreadcrumbItems is reached only on the deletable
        // path, so early returns leave the breadcrumbs untouched.
        var breadcrumbs = new List<BreadcrumbItem>
        {
            new(_localizer["Journals"], _clientUrls.JournalListPage(), false, DrasalixIcons.Journal)
        };

        try
        {
            // The overlay covers the page during loading; the finally block hides it on every
            // exit.
            _appStateManager.OverlayVisible = true;

            _journal = await _journalsManager.Get(JournalId, CancellationToken);
            if (_journal is null)
            {
                return;
            }

            // This return also skips the permission check, so _redirectToJournalsPageAfterDelete
            // stays false for undeletable journals.
            if (!_journal.DeletableJournal)
            {
                _showNotAllowedToDeleteErrorMessage = true;
                _disableSubmitButton = true;
                return;
            }

            // A locked journal can still be deleted; the form only gets a flag to show lock
            // information.
            if (_journal.IsLocked)
            {
                _showLockedInformation = true;
            }

            ConfigureConfirmDialogMessages();

            breadcrumbs.Add(new BreadcrumbItem(_journal.Name, _clientUrls.JournalVersionsPage(JournalId), false, DrasalixIcons.Journal));
            breadcrumbs.Add(new BreadcrumbItem(_localizer["Delete"], _clientUrls.DeleteJournalPage(JournalId), false, DrasalixIcons.Journal));
            _breadcrumbService.SetBreadcrumbItems(breadcrumbs);

            var authenticationState = await _authenticationStateProvider.GetAuthenticationStateAsync();
            // The result is stored so HandleDeleteJournal does not need to query the
            // authentication state again.
            _redirectToJournalsPageAfterDelete = authenticationState.User.HasPermission("Permissions.Journals.View");
        }
        finally
        {
            _appStateManager.OverlayVisible = false;
            _isInitialized = true;
        }
    }

    private void ConfigureConfirmDialogMessages()
    {
        // The null-forgiving operator holds because this is called only after the null check in
        // OnInitializedAsync; the localized strings convert implicitly to string.
        _confirmDialogTitle = _localizer["Delete journal '{0}'", _journal!.Name];
        _confirmDialogContentMessage = _localizer["Are you sure to delete journal '{0}' with QMCode '{1}'?", _journal.Name, _journal.QMCode];
        _confirmDialogSuccessButtonText = _localizer["Delete journal '{0}'", _journal.Name];
    }

    private async Task HandleDeleteJournal(JournalResponse journal)
    {
        // Delete reports success as a bool; on false nothing happens here, so the button stays
        // enabled and no success message appears.
        if (await _journalsManager.Delete(journal.Id, CancellationToken))
        {
            _snackbar.Add(_localizer["Journal with name '{0}' has been deleted", journal.Name], Severity.Success, options =>
            {
                // The snackbar is closed once navigation happens, so it does not stay visible
                // after the redirect.
                options.CloseAfterNavigation = true;
            });

            if (_redirectToJournalsPageAfterDelete)
            {
                _navigationManager.NavigateTo(_clientUrls.JournalListPage());
            }

            // Disabling the button matters when the user is not redirected: the form stays on
            // screen and could otherwise submit a second delete.
            _disableSubmitButton = true;
        }
    }
}
