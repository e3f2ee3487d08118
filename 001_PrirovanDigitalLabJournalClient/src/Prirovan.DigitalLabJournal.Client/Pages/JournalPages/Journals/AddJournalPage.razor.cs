/*
 * Renders the page for creating a journal: a page title, a header showing the name being typed,
 * and a form inside a medium-width container. OnInitializedAsync sets the breadcrumbs and reads
 * the authentication state once. From that state it decides what happens after a successful add
 * and presets the form's department from a claim. Only then does it set _isInitialized, which lets
 * the header and form render. The form reports edits through OnJournalRequestChangedHandler and
 * submissions through OnAddJournalFormSubmitHandler, which sends the request and then either
 * navigates to the journal list or resets the form.
 */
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
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals;

[Authorize(Policy = "Permissions.Journals")]
[Authorize(Policy = "Permissions.Journals.Create")]
[Route("/journals/add")]
public class AddJournalPage : CancelableComponent
{
    /// <summary>
    /// Taken from the "Permissions.Journals.View" permission during initialization; after a
    /// successful add, true navigates to the list and false keeps the user on this page with a
    /// reset form.
    /// </summary>
    private bool _redirectToJournalsPageAfterAdd;

    [Inject] private AuthenticationStateProvider _authenticationStateProvider { get; set; } = default!;
    [Inject] private JournalsManager _journalsManager { get; set; } = default!;
    [Inject] private IStringLocalizer<AddJournalPage> _localizer { get; set; } = default!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = default!;
    
    /// <summary>
    /// Until this is true only the page title renders, so the form never starts without the
    /// department read from the claim.
    /// </summary>
    private bool _isInitialized = false;
    private Guid? _defaultDepartment = null;
    private string? _journalName;
    /// <summary>
    /// Filled by the reference capture in BuildRenderTree; the submit handler dereferences it with
    /// !, relying on submissions only arriving from that rendered form.
    /// </summary>
    private AddJournalForm? _addJournalFormRef;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(0, _localizer["Add Journal"].Value)));
        builder.CloseComponent();

        if (!_isInitialized)
            return;

        builder.OpenComponent<AddJournalHeader>(2);
        builder.AddComponentParameter(3, "JournalName", _journalName);
        builder.CloseComponent();

        builder.OpenComponent<MudContainer>(4);
        builder.AddComponentParameter(5, "MaxWidth", MaxWidth.Medium);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(containerBuilder =>
        {
            containerBuilder.OpenComponent<AddJournalForm>(0);
            containerBuilder.AddComponentParameter(1, "DefaultDepartment", _defaultDepartment);
            // Because the callback is created with this page as receiver, each change re-renders
            // the page, so the header keeps showing the current name.
            containerBuilder.AddComponentParameter(2, "OnJournalRequestChanged", EventCallback.Factory.Create<AddJournalApiRequest>(this, OnJournalRequestChangedHandler));
            containerBuilder.AddComponentParameter(3, "OnSubmit", EventCallback.Factory.Create<AddJournalApiRequest>(this, OnAddJournalFormSubmitHandler));
            containerBuilder.AddComponentReferenceCapture(4, reference => _addJournalFormRef = (AddJournalForm)reference);
            containerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
    
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // The finally block sets _isInitialized even if breadcrumbs or the authentication lookup
        // throw; the exception still propagates, and _defaultDepartment stays null.
        try
        {
            var breadcrumbs = new List<BreadcrumbItem>
            {
                new BreadcrumbItem(_localizer["Journals"], _clientUrls.JournalListPage(), icon: DrasalixIcons.Journal),
                new BreadcrumbItem(_localizer["Add"], _clientUrls.AddJournalPage(), icon: DrasalixIcons.Add)
            };
            
            _breadcrumbService.SetBreadcrumbItems(breadcrumbs);

            var state = await _authenticationStateProvider.GetAuthenticationStateAsync();
            _redirectToJournalsPageAfterAdd = state.User.HasPermission("Permissions.Journals.View");
            
            SetDefaultDepartment(state);
        }
        finally
        {
            _isInitialized = true;
        }
    }

    /// <summary>
    /// A null request clears the header name, since ?. yields null.
    /// </summary>
    private void OnJournalRequestChangedHandler(AddJournalApiRequest addJournalApiRequest)
        => _journalName = addJournalApiRequest?.Name;

    private async Task OnAddJournalFormSubmitHandler(AddJournalApiRequest request)
    {
        // Failed API responses are passed to the form's ApiExceptionFallback; a null response ends
        // the handler here with no snackbar, navigation or reset.
        var response = await _journalsManager.Add(request,
            errorResponse => _addJournalFormRef!.ApiExceptionFallback(errorResponse),
            CancellationToken);

        if (response is null)
            return;
        
        // CloseAfterNavigation lets the success message close once the user navigates away, for
        // example after the redirect below.
        _snackbar.Add(_localizer["New journal has been added with name '{0}'", response.Name], Severity.Success,
            options => { options.CloseAfterNavigation = true; });

        if (_redirectToJournalsPageAfterAdd)
        {
            // The navigation carries "IgnoreConfirmation" as its history entry state.
            _navigationManager.NavigateTo(_clientUrls.JournalListPage(), new NavigationOptions { HistoryEntryState = "IgnoreConfirmation" });
        }
        else
        {
            // Users without view permission stay here, and the cleared form is ready for another
            // journal.
            _addJournalFormRef!.ResetForm();   
        }
    }

    private void SetDefaultDepartment(AuthenticationState authenticationState)
    {
        var departmentClaim = authenticationState.User.GetClaimValue(DRASALIXClaimTypes.DepartmentId.ToString());
        // A missing or malformed department claim fails TryParse, leaving _defaultDepartment null
        // so the form gets no default.
        if (Guid.TryParse(departmentClaim, out var guid))
        {
            _defaultDepartment = guid;
        }
    }
}
