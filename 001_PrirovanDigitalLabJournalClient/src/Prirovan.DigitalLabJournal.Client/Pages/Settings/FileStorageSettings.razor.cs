/*
 * Renders the file storage settings page: it loads the current settings, shows them as an on/off
 * toggle with a label, and saves them after the user confirms. On initialization the loaded
 * response replaces `_fileStorageSettingsForEdit`. That object is the EditForm model and is also
 * the source of the update command. The boolean `StorageType` property mirrors its integer
 * `StorageType`, and both are written together on load and on every toggle. On submit the dialog
 * must be confirmed before the update is sent. A successful update copies the returned Id and
 * ConcurrencyStamp back into the model. A failed update sends errors both to the captured form
 * fallback and to the snackbar.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Features.AppSettings.Commands.UpdateSettings.UpdateFileStorageSettings;
using Prirovan.DigitalLabJournal.Client.Features.AppSettings.Queries.GetSettings.GetFileStorageSettings;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.Settings;

[Authorize]
[Route("/settings/fileStorageSettings")]
public class FileStorageSettings : ComponentBase
{
    /// <summary>
    /// SVG path markup used as the toggle's untoggled icon; `StorageOnIcon` is passed as the icon
    /// for the toggled state.
    /// </summary>
    private const string StorageOffIcon =
        "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 18c1.1 0 1.99-.9 1.99-2L22 6c0-1.1-.9-2-2-2H4c-1.1 0-2 .9-2 2v10c0 1.1.9 2 2 2H0v2h24v-2h-4zM4 6h16v10H4V6z\"/>";

    private const string StorageOnIcon =
        "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 6c2.62 0 4.88 1.86 5.39 4.43l.3 1.5 1.53.11c1.56.1 2.78 1.41 2.78 2.96 0 1.65-1.35 3-3 3H6c-2.21 0-4-1.79-4-4 0-2.05 1.53-3.76 3.56-3.97l1.07-.11.5-.95C8.08 7.14 9.94 6 12 6m0-2C9.11 4 6.6 5.64 5.35 8.04 2.34 8.36 0 10.91 0 14c0 3.31 2.69 6 6 6h13c2.76 0 5-2.24 5-5 0-2.64-2.05-4.78-4.65-4.96C18.67 6.59 15.64 4 12 4z\"/>";

    /// <summary>
    /// Assigned through `AddComponentReferenceCapture` in `BuildForm`, so it is only set once the
    /// form has rendered; `SubmitForm` uses it on a failed update to attach API errors to the form.
    /// </summary>
    private EditContextApiExceptionFallback _editContextApiExceptionFallback;
    /// <summary>
    /// Rebuilt on every confirmed submit, so it holds only the last command sent.
    /// </summary>
    private UpdateFileStorageSettingsCommand _updateFileStorageSettingsCommand;

    #region Injected Services
    
    [Inject]
    private IAppSettingsClient _appSettingsClient { get; set; }
    
    [Inject]
    private SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; }
    
    [Inject]
    private IStringLocalizer<FileStorageSettings> _localizer { get; set; } = default!;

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

    #endregion
    
    #region Component State

    /// <summary>
    /// Boolean view of the model's integer storage type, read by the toggle and the label. True is
    /// written to the model as 1 and shows the Azure label; false is written as 0 and shows the
    /// on-premises label.
    /// </summary>
    public bool StorageType
    {
        get;
        set;
    }

    #endregion

    /// <summary>
    /// Updates the UI flag and the model together so the next submit carries the toggle's state;
    /// for example, toggled true stores `Convert.ToInt32(true)` = 1. Because the callback is
    /// created with `this` as receiver, the component re-renders and the label follows.
    /// </summary>
    public void OnToggledChanged(bool toggled)
    {
        StorageType = toggled;
        _fileStorageSettingsForEdit.StorageType = Convert.ToInt32(StorageType);
    }

    /// <summary>
    /// Starts as an empty instance so the form has a non-null model while the load is pending; a
    /// successful load replaces the whole object.
    /// </summary>
    private GetFileStorageSettingsForEditResponse _fileStorageSettingsForEdit = new();

    #region Rendering

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's render diffing can match elements between
    /// renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h5);
        builder.AddComponentParameter(2, "Color", Color.Primary);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder =>
        {
            textBuilder.AddContent(4, _localizer["File Storage Settings"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<EditForm>(6);
        builder.AddComponentParameter(7, "Model", _fileStorageSettingsForEdit);
        // `SubmitForm` runs only when the form's EditContext passes validation.
        builder.AddComponentParameter(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SubmitForm));
        // The EditContext argument is not used; the form body comes entirely from `BuildForm`.
        builder.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => BuildForm));
        builder.CloseComponent();
    }

    private void BuildForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditContextApiExceptionFallback>(10);
        builder.AddComponentReferenceCapture(11, value => _editContextApiExceptionFallback = (EditContextApiExceptionFallback)value);
        builder.CloseComponent();

        // Hidden fields keep Id and ConcurrencyStamp bound to the model, so they travel with the
        // form and are available when the update command is built.
        builder.OpenComponent<MudHidden>(13);
        builder.AddComponentParameter(14, "Value", _fileStorageSettingsForEdit.Id);
        builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _fileStorageSettingsForEdit.Id = value));
        builder.CloseComponent();

        builder.OpenComponent<MudHidden>(17);
        builder.AddComponentParameter(18, "Value", _fileStorageSettingsForEdit.ConcurrencyStamp);
        builder.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _fileStorageSettingsForEdit.ConcurrencyStamp = value));
        builder.CloseComponent();

        builder.OpenComponent<MudCard>(21);
        builder.AddAttribute(22, "ChildContent", (RenderFragment)BuildCard);
        builder.CloseComponent();
    }

    private void BuildCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCardContent>(23);
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudToggleIconButton>(25);
            // Reads the boolean mirror rather than the model's integer, so both must stay in sync.
            contentBuilder.AddComponentParameter(26, "Toggled", StorageType);
            contentBuilder.AddComponentParameter(27, "ToggledChanged", EventCallback.Factory.Create<bool>(this, OnToggledChanged));
            contentBuilder.AddComponentParameter(28, "Icon", StorageOffIcon);
            contentBuilder.AddComponentParameter(29, "Color", Color.Info);
            contentBuilder.AddComponentParameter(30, "Title", "Off");
            contentBuilder.AddComponentParameter(31, "ToggledIcon", StorageOnIcon);
            contentBuilder.AddComponentParameter(32, "ToggledColor", (Color?)Color.Secondary);
            contentBuilder.AddComponentParameter(33, "ToggledTitle", "On");
            contentBuilder.CloseComponent();

            contentBuilder.OpenElement(35, "span");
            contentBuilder.AddContent(36, _localizer["Storage type is"].Value);
            contentBuilder.AddContent(37, " ");
            // Chooses the label from the same flag the toggle shows, so it changes on each toggle
            // without a reload.
            contentBuilder.AddContent(38, StorageType
                                              ? _localizer["Azure File Storage"].Value
                                              : _localizer["On-Premises File Storage"].Value);
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudCardActions>(40);
        builder.AddComponentParameter(41, "Class", "pb-4 pl-4");
        builder.AddAttribute(42, "ChildContent", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<MudButton>(43);
            actionsBuilder.AddComponentParameter(44, "ButtonType", ButtonType.Submit);
            actionsBuilder.AddComponentParameter(45, "Variant", Variant.Filled);
            actionsBuilder.AddComponentParameter(46, "Color", Color.Primary);
            actionsBuilder.AddComponentParameter(47, "Class", "ml-auto");
            actionsBuilder.AddComponentParameter(48, "FullWidth", true);
            actionsBuilder.AddAttribute(49, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.OpenComponent<MudText>(50);
                buttonBuilder.AddAttribute(51, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(52, _localizer["Save"].Value);
                }));
                buttonBuilder.CloseComponent();
            }));
            actionsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #endregion

    #region Lifecycle Methods

    /// <summary>
    /// Breadcrumbs are set before the request, so they appear even when loading fails.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _breadcrumbService.SetBreadcrumbItems(new List<BreadcrumbItem>
        {
            new(_localizer["Home"], href: "/"),
            new(_localizer["Settings"], href: "#", true),
            new(_localizer["File Storage Settings"], href: "#", true)
        });

        var response = await _appSettingsClient.GetFileStorageSettings();

        // On failure the model keeps its empty default, so the toggle shows off and errors appear
        // in a snackbar.
        if (response.IsSuccessStatusCode)
        {
            _fileStorageSettingsForEdit = response.Payload;
            // `Convert.ToBoolean` of an int gives false only for 0, so any nonzero stored value
            // shows as on; toggling afterwards writes back 0 or 1.
            StorageType = Convert.ToBoolean(_fileStorageSettingsForEdit.StorageType);
        }
        else
            _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
    }

    #endregion

    /// <summary>
    /// If the confirmation dialog returns false, nothing is sent and the model is left as edited.
    /// </summary>
    private async Task SubmitForm()
    {
        var confirmationMessage = _localizer["Are you sure you want to save this record?"];
        if (await ConfirmDialog.Create(_dialogService,
                                       _localizer["Confirm"],
                                       confirmationMessage,
                                       color: Color.Warning,
                                       confirmButtonText: _localizer["Save"]))
        {
            // Only Id, StorageType and ConcurrencyStamp are sent; other fields of the loaded
            // response are not part of the command.
            _updateFileStorageSettingsCommand = new UpdateFileStorageSettingsCommand
            {
                Id = _fileStorageSettingsForEdit.Id,
                StorageType = _fileStorageSettingsForEdit.StorageType,
                ConcurrencyStamp = _fileStorageSettingsForEdit.ConcurrencyStamp
            };

            var response = await _appSettingsClient.UpdateFileStorageSettings(_updateFileStorageSettingsCommand);

            if (response.IsSuccessStatusCode)
            {
                // Storing the returned Id and stamp means a second save from the same page sends
                // the current values rather than the ones from the initial load.
                _fileStorageSettingsForEdit.Id = response.Payload.Id;
                _fileStorageSettingsForEdit.ConcurrencyStamp = response.Payload.ConcurrencyStamp;
                _snackbar.Add(response.Payload.SuccessMessage, Severity.Success);
            }
            else
            {
                // The same error response goes to both the form fallback and the snackbar, so
                // field errors and a summary appear together; this depends on the captured
                // fallback reference having been set by a prior render.
                _editContextApiExceptionFallback.PopulateFormErrors(response.ApiErrorResponse);
                _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
            }
        }
    }
}
