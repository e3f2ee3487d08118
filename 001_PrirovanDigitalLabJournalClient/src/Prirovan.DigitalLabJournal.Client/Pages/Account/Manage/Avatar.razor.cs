/*
 * Edits the account's avatar through a form. On initialisation the current avatar is fetched into
 * _userAvatarForEdit, which is the form model for the whole render tree. Choosing a file uploads
 * it at once through the file upload client and stores the returned URI on that model, while
 * unselecting or clearing the avatar blanks the URI; each of these marks the form as changed. The
 * avatar setting is sent through the manage client only when the user submits and confirms, at
 * which point the model's URI and flag are copied into an update command. Failures from any call
 * are shown in the snackbar, and upload and save failures are also pushed into the form's errors.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account.Manage
{
    public class Avatar : ComponentBase
    {
        /// <summary>
        /// Preview source reported by the upload component through OnImageSrcChanged; it is passed
        /// to AvatarViewer together with AvatarUri.
        /// </summary>
        private string _avatarImageSrc = default!;

        /// <summary>
        /// Assigned by the reference capture when the upload component renders.
        /// OnFileSelectedHandler reads its rename setting, and that event can only come from the
        /// already rendered component, so the field is set by then.
        /// </summary>
        private Shared.FileUpload.BpFileUpload _fileUploadReference = default!;

        /// <summary>
        /// Form reference captured at render; the handlers use it to set the changed flag and to
        /// push API errors into the form.
        /// </summary>
        private Client.Components.Forms.DrasalixForm<Features.Identity.Manage.Queries.GetUserAvatar.GetUserAvatarForEditResponse> _drasalixFormRef = default!;

        [Inject]
        private Contracts.Consumers.IFileUploadClient _fileUploadClient { get; set; } = default!;

        [Inject]
        private Contracts.Consumers.IManageClient _manageClient { get; set; } = default!;

        [Inject]
        private Providers.SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; } = default!;

        [Inject]
        private IStringLocalizer<Avatar> _localizer { get; set; } = default!;

        [Inject]
        private Services.NavigationHistory _navigationHistory { get; set; } = default!;

        [Inject]
        private NavigationManager _navigationManager { get; set; } = default!;

        [Inject]
        private ISnackbar _snackbar { get; set; } = default!;

        [Inject]
        private IDialogService _dialogService { get; set; } = default!;

        [Inject]
        private Contracts.Services.IBreadcrumbService _breadcrumbService { get; set; } = default!;

        [Inject]
        private Helpers.ClientNavigationUrls _clientUrls { get; set; } = default!;

        [Inject]
        private Contracts.Managers.IAppStateManager _appStateManager { get; set; } = default!;

        /// <summary>
        /// Rebuilt from the form model on each confirmed save, so it never carries values from an
        /// earlier submit.
        /// </summary>
        private Features.Identity.Manage.Commands.UpdateUserAvatar.UpdateUserAvatarCommand _updateUserAvatarCommand = new();

        /// <summary>
        /// Form model shared by DrasalixForm, AvatarViewer and the validation message. It starts as
        /// an empty instance so the first render, which can happen before the fetch finishes, still
        /// has a non-null model.
        /// </summary>
        private Features.Identity.Manage.Queries.GetUserAvatar.GetUserAvatarForEditResponse _userAvatarForEdit = new();

        /// <summary>
        /// Loads the stored avatar once per component instance. On failure the empty model stays in
        /// place and the errors are shown.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var apiResult = await _manageClient.GetUserAvatar();

            if (apiResult.IsSuccessStatusCode)
            {
                _userAvatarForEdit = apiResult.Payload!;

                // Any non-blank URI forces IsAvatarAdded to true. A payload with AvatarUri "   "
                // or null leaves the flag as it was delivered.
                if (!string.IsNullOrWhiteSpace(_userAvatarForEdit.AvatarUri))
                {
                    _userAvatarForEdit.IsAvatarAdded = true;
                }
            }
            else
            {
                _snackbarApiExceptionProvider.ShowErrors(apiResult.ApiErrorResponse);
            }
        }

        /// <summary>
        /// Only records the preview source. The re-render that follows the event callback hands the
        /// new value to AvatarViewer.
        /// </summary>
        private void OnImageSrcChangedHandler(string avatarImageSrc)
        {
            _avatarImageSrc = avatarImageSrc;
        }

        /// <summary>
        /// Raised by AvatarViewer. Marks the form dirty and drops the URI. Unlike
        /// OnFileUnSelectedHandler, it leaves IsAvatarAdded unchanged, so the next save sends a
        /// null URI with whatever flag the model holds.
        /// </summary>
        private void OnAvatarClearedHandler()
        {
            _drasalixFormRef.ManuallySetFormChanged(true);
            _userAvatarForEdit.AvatarUri = null;
        }

        /// <summary>
        /// Uploads the chosen file straight away and, on success, points the model at the returned
        /// FileUri; the account setting changes only when the form is saved. The form is marked
        /// changed before the upload, so it stays dirty even if the upload fails or is cancelled.
        /// </summary>
        private async Task OnFileSelectedHandler(System.Net.Http.StreamContent streamContent)
        {
            _drasalixFormRef.ManuallySetFormChanged(true);

            // The file part is named with the last value of the stream's FileName header. If that
            // gives null, an ArgumentNullException is thrown before the try block, so the
            // cancellation handler below does not catch it. The second part sends the upload
            // component's rename setting as its ToString() text.
            using var fileFormData = new System.Net.Http.MultipartFormDataContent
            {
                    { streamContent, "File", streamContent.Headers.GetValues("FileName").LastOrDefault() ?? throw new ArgumentNullException(nameof(streamContent)) },
                    { new System.Net.Http.StringContent(_fileUploadReference.GetFileRenameAllowed().ToString()), "FileRenameAllowed" },
            };

            try
            {
                // Only OperationCanceledException is handled; any other exception from the upload
                // leaves the event handler.
                var apiResult = await _fileUploadClient.UploadFile(fileFormData);

                if (apiResult.IsSuccessStatusCode)
                {
                    _snackbar.Add(_localizer["File has been uploaded successfully."], Severity.Success);

                    // Both fields are set together, so after a successful upload the model marks
                    // an avatar as present and holds its URI.
                    _userAvatarForEdit.IsAvatarAdded = true;
                    _userAvatarForEdit.AvatarUri = apiResult.Payload!.FileUri;
                }
                else
                {
                    // Errors go both to the form and to the snackbar, and the model keeps its
                    // previous URI and flag.
                    _drasalixFormRef.PopulateFormErrors(apiResult.ApiErrorResponse);
                    _snackbarApiExceptionProvider.ShowErrors(apiResult.ApiErrorResponse);
                }
            }
            catch (OperationCanceledException)
            {
                _snackbar.Add(_localizer["File upload was cancelled."], Severity.Error);
            }
        }

        /// <summary>
        /// The stream argument is not used. Both the flag and the URI are reset, so a save
        /// afterwards sends IsAvatarAdded false with a null URI.
        /// </summary>
        private void OnFileUnSelectedHandler(System.Net.Http.StreamContent streamContent)
        {
            _drasalixFormRef.ManuallySetFormChanged(true);
            _userAvatarForEdit.IsAvatarAdded = false;
            _userAvatarForEdit.AvatarUri = null;
        }

        /// <summary>
        /// Asks for confirmation first. If the dialog returns false, nothing is sent and the form
        /// stays marked as changed.
        /// </summary>
        private async Task OnValidSubmitHandler()
        {
            var messageText = _localizer["Are you sure you want to save this record?"];

            var isConfirm = await Client.Components.ConfirmDialog.Create(_dialogService, _localizer["Confirm"], messageText, Color.Warning, _localizer["Save"]);

            if (isConfirm)
            {
                // Copies only the URI and the flag. The command is replaced rather than edited, so
                // each save starts from the current model.
                _updateUserAvatarCommand = new Features.Identity.Manage.Commands.UpdateUserAvatar.UpdateUserAvatarCommand()
                {
                    AvatarUri = _userAvatarForEdit.AvatarUri,
                    IsAvatarAdded = _userAvatarForEdit.IsAvatarAdded
                };

                var apiResult = await _manageClient.UpdateUserAvatar(_updateUserAvatarCommand);

                if (apiResult.IsSuccessStatusCode)
                {
                    // The changed flag is cleared only after a successful response, which keeps
                    // the form dirty when the save fails. The response payload itself is shown as
                    // the success message.
                    _drasalixFormRef.ManuallySetFormChanged(false);
                    _snackbar.Add(apiResult.Payload!, Severity.Success);
                }
                else
                {
                    _drasalixFormRef.PopulateFormErrors(apiResult.ApiErrorResponse);
                    _snackbarApiExceptionProvider.ShowErrors(apiResult.ApiErrorResponse);
                }
            }
        }

        /// <summary>
        /// Builds the markup: a DrasalixForm around a card with a title, an AvatarViewer preview,
        /// the upload control with its validation message, and a full-width submit button. The
        /// integer given with each frame is its fixed sequence number, which Blazor's diffing uses
        /// to match frames between renders. Existing numbers should therefore stay unique and
        /// unchanged when editing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::Prirovan.DigitalLabJournal.Client.Components.Forms.DrasalixForm<global::Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Queries.GetUserAvatar.GetUserAvatarForEditResponse>>(0);
            // This is the same instance the handlers modify, so their changes appear on the next
            // render.
            __builder.AddComponentParameter(1, "FormModel", _userAvatarForEdit);
            __builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create(this, OnValidSubmitHandler));
            __builder.AddComponentParameter(3, "FormName", "AvatarForm");
            __builder.AddComponentParameter(4, "Localizer", (IStringLocalizer)_localizer);
            __builder.AddAttribute(5, "ChildContent", (RenderFragment<global::Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder2) => {
                __builder2.OpenComponent<global::MudBlazor.MudCard>(6);
                __builder2.AddAttribute(7, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<global::MudBlazor.MudCardHeader>(8);
                    __builder3.AddAttribute(9, "CardHeaderContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<global::MudBlazor.MudText>(10);
                        __builder4.AddComponentParameter(11, "Typo", global::MudBlazor.Typo.h6);
                        __builder4.AddAttribute(12, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(13, (string)_localizer["My Profile Picture"]);
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(14, "\r\n        ");
                    __builder3.OpenComponent<global::MudBlazor.MudCardContent>(15);
                    __builder3.AddAttribute(16, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<global::MudBlazor.MudPaper>(17);
                        __builder4.AddComponentParameter(18, "Class", "pa-2");
                        __builder4.AddComponentParameter(19, "Outlined", true);
                        __builder4.AddAttribute(20, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<global::Prirovan.DigitalLabJournal.Client.Shared.AvatarViewer>(21);
                            // The viewer receives both the local preview source and the stored
                            // URI, and its OnAvatarCleared event is routed to
                            // OnAvatarClearedHandler.
                            __builder5.AddComponentParameter(22, "AvatarImageSrc", _avatarImageSrc);
                            __builder5.AddComponentParameter(23, "AvatarUri", _userAvatarForEdit.AvatarUri);
                            __builder5.AddComponentParameter(24, "OnAvatarCleared", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OnAvatarClearedHandler));
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(25, "\r\n        ");
                    __builder3.OpenComponent<global::MudBlazor.MudCardActions>(26);
                    __builder3.AddComponentParameter(27, "Class", "d-flex justify-center");
                    __builder3.AddAttribute(28, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<global::Prirovan.DigitalLabJournal.Client.Components.Forms.DrasalixFormField>(29);
                        __builder4.AddAttribute(30, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            // The upload control gets a fixed button id, icon path data, a
                            // localized label, no rename dialog, an extension list and a size
                            // limit of 5242880. It raises select, unselect and image-source events
                            // into this component's handlers.
                            __builder5.OpenComponent<global::Prirovan.DigitalLabJournal.Client.Shared.FileUpload.BpFileUpload>(31);
                            __builder5.AddComponentParameter(32, "ButtonId", "avatarInput");
                            __builder5.AddComponentParameter(33, "UploadFileButtonIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4 9.11 4 6.6 5.64 5.35 8.04 2.34 8.36 0 10.91 0 14c0 3.31 2.69 6 6 6h13c2.76 0 5-2.24 5-5 0-2.64-2.05-4.78-4.65-4.96zM14 13v4h-4v-4H7l5-5 5 5h-3z\"/>");
                            __builder5.AddComponentParameter(34, "UploadFileButtonName", (string)_localizer["Upload Avatar"]);
                            __builder5.AddComponentParameter(35, "ShowRenameFileDialog", false);
                            __builder5.AddComponentParameter(36, "AllowedExtensions", ".jpg,.png,.jpg,.bmp");
                            __builder5.AddComponentParameter(37, "AllowedFileSize", 5242880L);
                            __builder5.AddComponentParameter(38, "OnFileSelected", EventCallback.Factory.Create<global::System.Net.Http.StreamContent>(this, OnFileSelectedHandler));
                            __builder5.AddComponentParameter(39, "OnFileUnSelected", EventCallback.Factory.Create<global::System.Net.Http.StreamContent>(this, OnFileUnSelectedHandler));
                            __builder5.AddComponentParameter(40, "OnImageSrcChanged", EventCallback.Factory.Create<string>(this, OnImageSrcChangedHandler));
                            __builder5.AddComponentReferenceCapture(41, __value => _fileUploadReference = (global::Prirovan.DigitalLabJournal.Client.Shared.FileUpload.BpFileUpload)__value);
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(42, "\r\n                ");
                            // Shows validation messages bound to AvatarUri, the field that a
                            // successful upload writes its result into.
                            __builder5.OpenComponent<global::Prirovan.DigitalLabJournal.Client.Components.Forms.DrasalixFormValidationMessage<string>>(43);
                            __builder5.AddComponentParameter(44, "For", (global::System.Linq.Expressions.Expression<global::System.Func<string>>)(() => _userAvatarForEdit.AvatarUri));
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(45, "\r\n        ");
                    __builder3.OpenComponent<global::MudBlazor.MudCardActions>(46);
                    __builder3.AddAttribute(47, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<global::Prirovan.DigitalLabJournal.Client.Components.Forms.DrasalixFormField>(48);
                        __builder4.AddComponentParameter(49, "Class", "flex-1");
                        __builder4.AddAttribute(50, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<global::MudBlazor.MudButton>(51);
                            // The Submit button type makes this button submit the enclosing
                            // DrasalixForm, which was given OnValidSubmitHandler as its
                            // OnValidSubmit callback.
                            __builder5.AddComponentParameter(52, "ButtonType", global::MudBlazor.ButtonType.Submit);
                            __builder5.AddComponentParameter(53, "Variant", global::MudBlazor.Variant.Filled);
                            __builder5.AddComponentParameter(54, "Color", global::MudBlazor.Color.Primary);
                            __builder5.AddComponentParameter(55, "FullWidth", true);
                            __builder5.AddAttribute(56, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<global::MudBlazor.MudText>(57);
                                __builder6.AddAttribute(58, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                    __builder7.AddContent(59, (string)_localizer["Save"]);
                                }
                                ));
                                __builder6.CloseComponent();
                            }
                            ));
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            // Assigns _drasalixFormRef when the form renders. Every handler that uses it is
            // triggered from a component inside this form, so the reference is set before any of
            // them runs.
            __builder.AddComponentReferenceCapture(60, __value => _drasalixFormRef = (global::Prirovan.DigitalLabJournal.Client.Components.Forms.DrasalixForm<global::Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Queries.GetUserAvatar.GetUserAvatarForEditResponse>)__value);
            __builder.CloseComponent();
        }
    }
}
