/*
 * Shows a MudBlazor dialog with a localized title and a ChangePasswordForm, and maps the form's
 * two callbacks to dialog outcomes. A valid password change closes the dialog with an Ok result
 * carrying true, while skipping cancels it. Both outcomes go through the cascaded dialog instance.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.Client.Shared;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account.Manage;

public class ChangePasswordDilaog : ComponentBase
{
    [Inject]
    private IStringLocalizer<ChangePassword> _localizer { get; set; } = default!;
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

    /// <summary>
    /// Supplied by the hosting MudBlazor dialog. Both handlers below call it to end the dialog.
    /// </summary>
    [CascadingParameter]
    private MudDialogInstance MudDialog { get; set; } = default!;

    /// <summary>
    /// The render tree is built by hand. Sequence numbers 0 to 10 are fixed literals that Blazor's
    /// diffing uses to match frames between renders, so they must stay constant and unique.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        // DefaultFocus.Element moves focus to the first focusable element in the dialog when it
        // opens.
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.Element);
        builder.AddAttribute(2, "TitleContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.OpenComponent<MudText>(3);
            titleBuilder.AddComponentParameter(4, "Typo", Typo.h5);
            titleBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(6, _localizer["Change Password"].Value);
            }));
            titleBuilder.CloseComponent();
        }));
        builder.AddAttribute(7, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<ChangePasswordForm>(8);
            // Binding the callbacks to this component makes Blazor re-render it after each handler
            // runs.
            contentBuilder.AddComponentParameter(9, "OnValidPasswordChange", EventCallback.Factory.Create(this, OnValidPasswordChanged));
            contentBuilder.AddComponentParameter(10, "OnSkipClick", EventCallback.Factory.Create(this, OnSkipClicked));
            contentBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }

    public void OnValidPasswordChanged()
    {
        // A caller awaiting the dialog's result sees it as not canceled, with data true.
        MudDialog.Close(DialogResult.Ok(true));
    }

    private void OnSkipClicked()
    {
        // Cancel produces a canceled result, so the caller can tell skipping apart from a
        // successful change.
        MudDialog.Cancel();
    }
}
