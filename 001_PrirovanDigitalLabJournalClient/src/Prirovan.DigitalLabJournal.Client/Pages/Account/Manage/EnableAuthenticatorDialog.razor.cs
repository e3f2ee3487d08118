/*
 * Renders a full-screen MudBlazor dialog, built by hand in BuildRenderTree, that walks the user
 * through linking an authenticator app and confirming it with a code. On initialization it loads a
 * shared key and authenticator URI through the manage client, keeps them in a response field, and
 * passes the URI to the JavaScript function generateQrCode. The dialog sits inside a DrasalixForm
 * bound to an EnableAuthenticatorCommand, whose Code property is filled from the text field. A
 * valid submit sends that command, reports the outcome, and closes the dialog. The static Create
 * methods open the dialog and turn its result into "success" or null.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Components.Forms;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.EnableAuthenticator;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Queries.LoadSharedKeyAndQrCodeUri;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account.Manage;

public class EnableAuthenticatorDialog : ComponentBase
{
	/// <summary>
	/// SVG path markup passed as the MudIcon Icon parameter in the title.
	/// </summary>
	private const string TitleIcon =
		"<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 10c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2zm7-7H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.11 0 2-.9 2-2V5c0-1.1-.89-2-2-2zm-1.75 9c0 .23-.02.46-.05.68l1.48 1.16c.13.11.17.3.08.45l-1.4 2.42c-.09.15-.27.21-.43.15l-1.74-.7c-.36.28-.76.51-1.18.69l-.26 1.85c-.03.17-.18.3-.35.3h-2.8c-.17 0-.32-.13-.35-.29l-.26-1.85c-.43-.18-.82-.41-1.18-.69l-1.74.7c-.16.06-.34 0-.43-.15l-1.4-2.42c-.09-.15-.05-.34.08-.45l1.48-1.16c-.03-.23-.05-.46-.05-.69 0-.23.02-.46.05-.68l-1.48-1.16c-.13-.11-.17-.3-.08-.45l1.4-2.42c.09-.15.27-.21.43-.15l1.74.7c.36-.28.76-.51 1.18-.69l.26-1.85c.03-.17.18-.3.35-.3h2.8c.17 0 .32.13.35.29l.26 1.85c.43.18.82.41 1.18.69l1.74-.7c.16-.06.34 0 .43.15l1.4 2.42c.09.15.05.34-.08.45l-1.48 1.16c.03.23.05.46.05.69z\"/>";

	#region Components

	/// <summary>
	/// Filled by the reference capture in BuildRenderTree after the form renders;
	/// OnValidSubmitHandler uses it to push server-side errors onto the form fields.
	/// </summary>
	private DrasalixForm<EnableAuthenticatorCommand> _drasalixFormRef;

	#endregion Components

	#region Parameters

	/// <summary>
	/// Supplied by MudBlazor when this component is shown through IDialogService; Cancel and
	/// OnValidSubmitHandler close or cancel the dialog through it.
	/// </summary>
	[CascadingParameter]
	private MudDialogInstance _mudDialog { get; set; }

	#endregion Parameters

	#region Properties

	#region Injected Properties

	[Inject]
	private IJSRuntime _jsRuntime { get; set; }

	[Inject]
	private IManageClient _manageClient { get; set; }

	[Inject]
	private SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; }

	[Inject]
	private IStringLocalizer<EnableAuthenticatorDialog> _localizer { get; set; }

	[Inject]
	private NavigationHistory _navigationHistory { get; set; }

	[Inject]
	private NavigationManager _navigationManager { get; set; }

	[Inject]
	private ISnackbar _snackbar { get; set; }

	[Inject]
	private IDialogService _dialogService { get; set; }

	[Inject]
	private IBreadcrumbService _breadcrumbService { get; set; }

	[Inject]
	private ClientNavigationUrls _clientUrls { get; set; }

	[Inject]
	private IAppStateManager _appStateManager { get; set; }

	#endregion Injected Properties

	/// <summary>
	/// Starts as an empty instance so the scan step can render before the load in
	/// OnInitializedAsync finishes; it is replaced only when that load succeeds.
	/// </summary>
	private LoadSharedKeyAndQrCodeUriResponse
		_loadSharedKeyAndQrCodeUriResponse = new LoadSharedKeyAndQrCodeUriResponse();

	/// <summary>
	/// Form model for the DrasalixForm; the code field's ValueChanged writes into it, and
	/// OnValidSubmitHandler sends it unchanged.
	/// </summary>
	private EnableAuthenticatorCommand _enableAuthenticatorCommand = new EnableAuthenticatorCommand();

	#endregion Properties

	#region Rendering

	/// <summary>
	/// Wraps the whole dialog in the form, so the Verify button's submit runs form validation
	/// before OnValidSubmitHandler is called.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<DrasalixForm<EnableAuthenticatorCommand>>(0);
		builder.AddComponentParameter(1, "FormModel", _enableAuthenticatorCommand);
		builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create(this, OnValidSubmitHandler));
		builder.AddComponentParameter(3, "FormName", "EnableAuthenticatorDialogForm");
		builder.AddComponentParameter(4, "Localizer", (IStringLocalizer)_localizer);
		// The EditContext argument is ignored; the BuildDialog method group itself is returned as
		// the child RenderFragment.
		builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => BuildDialog));
		// The captured instance is assigned after rendering, so _drasalixFormRef is set by the
		// time a user can submit.
		builder.AddComponentReferenceCapture(6, value => _drasalixFormRef = (DrasalixForm<EnableAuthenticatorCommand>)value);
		builder.CloseComponent();
	}

	private void BuildDialog(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudDialog>(0);
		// These options go to MudDialog's own Options parameter and are separate from the
		// DialogOptions that Create passes to ShowAsync.
		builder.AddComponentParameter(1, "Options", new DialogOptions { FullScreen = true });
		builder.AddAttribute(2, "TitleContent", (RenderFragment)BuildTitleContent);
		builder.AddAttribute(3, "DialogContent", (RenderFragment)BuildDialogContent);
		builder.AddAttribute(4, "DialogActions", (RenderFragment)BuildDialogActions);
		builder.CloseComponent();
	}

	private void BuildTitleContent(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudText>(0);
		builder.AddComponentParameter(1, "Typo", Typo.h6);
		builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
		{
			content.OpenComponent<MudIcon>(3);
			content.AddComponentParameter(4, "Icon", TitleIcon);
			content.AddComponentParameter(5, "Class", "mr-3 mb-n1");
			content.CloseComponent();
			// Separates the icon from the localized title text.
			content.AddContent(6, " ");
			content.AddContent(7, _localizer["Configure Authenticator App"].Value);
		}));
		builder.CloseComponent();
	}

	private void BuildDialogContent(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudContainer>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
		{
			// The error-severity alert about dark-mode scanning is always shown, ahead of the
			// numbered steps.
			BuildAlert(content, 2, Severity.Error,
				_localizer["If you're having trouble scanning the QR code, try changing the app to light mode by tapping the dark/light button in the header menu. Some QR codes may not scan properly in dark mode due to contrast problems. By switching to light mode, the QR code will be easier to read and your device will have an easier time scanning it."].Value);
			BuildAlert(content, 3, Severity.Info,
				_localizer["To use an authenticator app go through the following steps:"].Value);

			// Each step helper gets one sequence number in this list and opens its own region
			// inside it.
			content.OpenElement(4, "ol");
			content.AddAttribute(5, "class", "list");
			BuildDownloadStep(content, 6);
			BuildScanStep(content, 7);
			BuildVerifyStep(content, 8);
			content.CloseElement();
		}));
		builder.CloseComponent();
	}

	private void BuildDownloadStep(RenderTreeBuilder builder, int sequence)
	{
		// OpenRegion starts a new sequence-number scope, so the frames below can count from 0
		// without clashing with the caller's numbers.
		builder.OpenRegion(sequence);
		builder.OpenElement(0, "li");
		builder.OpenElement(1, "p");
		builder.AddContent(2, _localizer["Download a two-factor authenticator app like Microsoft Authenticator for"].Value);
		builder.AddContent(3, " ");
		// Link text comes from the localizer, while the href values are fixed strings that are not
		// localized.
		BuildLink(builder, 4, "https://go.microsoft.com/fwlink/?Linkid=825072", _localizer["Android"].Value);
		builder.AddContent(5, " ");
		builder.AddContent(6, _localizer["and"].Value);
		builder.AddContent(7, " ");
		BuildLink(builder, 8, "https://go.microsoft.com/fwlink/?Linkid=825073", _localizer["iOS"].Value);
		builder.AddContent(9, " ");
		builder.AddContent(10, _localizer["or"].Value);
		builder.AddContent(11, " ");
		builder.AddContent(12, _localizer["Google Authenticator for"].Value);
		builder.AddContent(13, " ");
		BuildLink(builder, 14, "https://play.google.com/store/apps/details?id=com.google.android.apps.authenticator2&hl=en", _localizer["Android"].Value);
		builder.AddContent(15, " ");
		builder.AddContent(16, _localizer["and"].Value);
		builder.AddContent(17, " ");
		BuildLink(builder, 18, "https://itunes.apple.com/us/app/google-authenticator/id388497605?mt=8", _localizer["iOS"].Value);
		builder.AddContent(19, ".");
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseRegion();
	}

	private void BuildScanStep(RenderTreeBuilder builder, int sequence)
	{
		builder.OpenRegion(sequence);
		builder.OpenElement(0, "li");

		builder.OpenElement(1, "p");
		builder.AddContent(2, _localizer["Scan the QR Code or enter this key"].Value);
		builder.AddContent(3, " ");
		builder.OpenElement(4, "kbd");
		// Shows the shared key from the loaded response. Before a successful load, this is
		// whatever the default response instance holds.
		builder.AddContent(5, _loadSharedKeyAndQrCodeUriResponse.SharedKey);
		builder.CloseElement();
		builder.AddContent(6, " ");
		builder.AddContent(7, _localizer["into your two factor authenticator app. Spaces and casing do not matter."].Value);
		builder.CloseElement();

		builder.OpenElement(8, "div");
		builder.AddAttribute(9, "class", "alert alert-info");
		builder.AddContent(10, _localizer["Learn how to"].Value);
		builder.AddContent(11, " ");
		BuildLink(builder, 12, "https://go.microsoft.com/fwlink/?Linkid=852423", _localizer["enable QR code generation"].Value);
		builder.AddContent(13, ".");
		builder.CloseElement();

		// Raw markup placeholder with a fixed id for the QR code. The component never writes into
		// this div itself; GenerateQrCode passes only the URI to the script.
		builder.AddMarkupContent(14, "<div id=\"qrCode\"></div>");

		builder.CloseElement();
		builder.CloseRegion();
	}

	private void BuildVerifyStep(RenderTreeBuilder builder, int sequence)
	{
		builder.OpenRegion(sequence);
		builder.OpenElement(0, "li");

		builder.OpenElement(1, "p");
		builder.AddContent(2, _localizer["Once you have scanned the QR code or input the key above"].Value);
		builder.AddContent(3, ", ");
		builder.AddContent(4, _localizer["your two factor authentication app will provide you with a unique code."].Value);
		builder.AddContent(5, " ");
		builder.AddContent(6, _localizer["Enter the code in the confirmation box below."].Value);
		builder.CloseElement();

		builder.OpenElement(7, "div");
		builder.AddAttribute(8, "class", "row");
		builder.OpenElement(9, "div");
		builder.AddAttribute(10, "class", "col-md-12");
		builder.OpenComponent<DrasalixFormField>(11);
		// DrasalixFormField wraps the input.
		builder.AddAttribute(12, "ChildContent", (RenderFragment)(field =>
		{
			field.OpenComponent<MudTextField<string>>(13);
			field.AddComponentParameter(14, "Label", _localizer["Code"].Value);
			field.AddComponentParameter(15, "Variant", Variant.Outlined);
			// The For expression ties validation messages for EnableAuthenticatorCommand.Code to
			// this field.
			field.AddComponentParameter(16, "For", (Expression<Func<string>>)(() => _enableAuthenticatorCommand.Code));
			field.AddComponentParameter(17, "Value", _enableAuthenticatorCommand.Code);
			// There is no @bind here, so this callback is the only place the typed value reaches
			// the command. Without it, Code would keep its initial value on submit.
			field.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
			{
				_enableAuthenticatorCommand.Code = value;
			}));
			field.CloseComponent();
		}));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseRegion();
	}

	private void BuildDialogActions(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudPaper>(0);
		builder.AddComponentParameter(1, "Elevation", 0);
		builder.AddComponentParameter(2, "Class", "d-flex gap-2");
		builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
		{
			// Two equal-width form fields side by side: Cancel on the left and Verify on the
			// right.
			content.OpenComponent<DrasalixFormField>(4);
			content.AddComponentParameter(5, "Class", "flex-1");
			content.AddAttribute(6, "ChildContent", (RenderFragment)(field =>
			{
				field.OpenComponent<MudButton>(7);
				// Cancel does not submit the form; it cancels the dialog, so Create returns null.
				field.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
				field.AddComponentParameter(9, "Color", Color.Default);
				field.AddComponentParameter(10, "Variant", Variant.Filled);
				field.AddComponentParameter(11, "FullWidth", true);
				field.AddAttribute(12, "ChildContent", (RenderFragment)(button => BuildButtonText(button, 13, _localizer["Cancel"].Value)));
				field.CloseComponent();
			}));
			content.CloseComponent();

			content.OpenComponent<DrasalixFormField>(14);
			content.AddComponentParameter(15, "Class", "flex-1");
			content.AddAttribute(16, "ChildContent", (RenderFragment)(field =>
			{
				field.OpenComponent<MudButton>(17);
				// Submit type lets the surrounding form handle the click, which validates before
				// invoking OnValidSubmitHandler.
				field.AddComponentParameter(18, "ButtonType", ButtonType.Submit);
				field.AddComponentParameter(19, "Variant", Variant.Filled);
				field.AddComponentParameter(20, "Color", Color.Error);
				field.AddComponentParameter(21, "FullWidth", true);
				field.AddAttribute(22, "ChildContent", (RenderFragment)(button => BuildButtonText(button, 23, _localizer["Verify"].Value)));
				field.CloseComponent();
			}));
			content.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Static helper used for both alerts in the content. The caller's sequence number opens a
	/// region, so the frames inside can reuse 0 to 4.
	/// </summary>
	private static void BuildAlert(RenderTreeBuilder builder, int sequence, Severity severity, string text)
	{
		builder.OpenRegion(sequence);
		builder.OpenComponent<MudAlert>(0);
		builder.AddComponentParameter(1, "Severity", severity);
		builder.AddComponentParameter(2, "NoIcon", true);
		builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(4, text)));
		builder.CloseComponent();
		builder.CloseRegion();
	}

	/// <summary>
	/// Same region pattern as BuildAlert, which lets BuildDownloadStep and BuildScanStep call it
	/// several times with their own sequence numbers.
	/// </summary>
	private static void BuildLink(RenderTreeBuilder builder, int sequence, string href, string text)
	{
		builder.OpenRegion(sequence);
		builder.OpenComponent<MudLink>(0);
		builder.AddComponentParameter(1, "Href", href);
		builder.AddComponentParameter(2, "Typo", Typo.body2);
		builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(4, text)));
		builder.CloseComponent();
		builder.CloseRegion();
	}

	/// <summary>
	/// Used by both action buttons to render their localized label as MudText.
	/// </summary>
	private static void BuildButtonText(RenderTreeBuilder builder, int sequence, string text)
	{
		builder.OpenRegion(sequence);
		builder.OpenComponent<MudText>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(content => content.AddContent(2, text)));
		builder.CloseComponent();
		builder.CloseRegion();
	}

	#endregion Rendering

	#region Lifecycle Events

	/// <summary>
	/// Runs once when the dialog component starts. The QR script is called only after a successful
	/// load; on failure the errors go to the snackbar and no QR code is requested.
	/// </summary>
	protected override async Task OnInitializedAsync()
	{
		// The response exposes IsSuccessStatusCode, Payload and ApiErrorResponse; only Payload is
		// read on success and only ApiErrorResponse on failure.
		var response = await _manageClient.LoadSharedKeyAndQrCodeUri();
		if (response.IsSuccessStatusCode)
		{
			_loadSharedKeyAndQrCodeUriResponse = response.Payload;
			await GenerateQrCode();
		}
		else
		{
			_snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
		}
	}

	#endregion Lifecycle Events

	#region Methods

	private async Task GenerateQrCode()
	{
		// The authenticator URI is the only argument passed to the script.
		await _jsRuntime.InvokeVoidAsync("generateQrCode", _loadSharedKeyAndQrCodeUriResponse.AuthenticatorUri);
	}

	private void ShowRecoveryCodes(string[] recoveryCodes)
	{
		// Opens the recovery codes dialog with the codes returned by the enable call.
		RecoveryCodesDialog.Create(_dialogService, recoveryCodes);
	}

	private void Cancel() => _mudDialog.Cancel();

	/// <summary>
	/// Convenience overload that takes the options from the dialog service's GetDefaultDialogOption
	/// extension and delegates to the two-argument Create.
	/// </summary>
	public static async Task<string> Create(IDialogService dialogService)
	{
		var options = dialogService.GetDefaultDialogOption();

		var result = await Create(dialogService, options);

		return result;
	}

	public static async Task<string> Create(IDialogService dialogService, DialogOptions options)
	{
		// The title is left empty because the dialog supplies its own TitleContent.
		var dialog = await dialogService.ShowAsync<EnableAuthenticatorDialog>(string.Empty, options);

		var result = await dialog.Result;

		// Cancel and the failure path in OnValidSubmitHandler both cancel, so they give null. A
		// successful submit closes with Ok("success"), which reaches the cast below and returns
		// "success".
		if (result.Canceled || result.Data == null)
		{
			return null;
		}

		// The as cast also yields null if the dialog ever closes with non-string data.
		return result.Data as string;
	}

	#endregion Methods

	#region Event Handlers

	/// <summary>
	/// Called by the form only after its validation passes. On success it shows the server's
	/// success message and closes with "success", also opening the recovery codes dialog when the
	/// payload asks for it. On failure it maps the API errors onto the form and the snackbar, then
	/// cancels the dialog.
	/// </summary>
	private async Task OnValidSubmitHandler()
	{
		var response = await _manageClient.EnableAuthenticator(_enableAuthenticatorCommand);

		if (response.IsSuccessStatusCode)
		{
			_snackbar.Add(response.Payload.SuccessMessage, Severity.Success);

			if (response.Payload.ShowRecoveryCodes)
			{
				// Closes this dialog before opening the recovery codes dialog; both branches close
				// with the same "success" result.
				_mudDialog.Close(DialogResult.Ok("success"));
				ShowRecoveryCodes(response.Payload.RecoveryCodes);
			}
			else
			{
				_mudDialog.Close(DialogResult.Ok("success"));
			}
		}
		else
		{
			// Field-level errors are pushed into the form before the snackbar shows the same error
			// response.
			_drasalixFormRef.PopulateFormErrors(response.ApiErrorResponse);
			_snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
			// After the errors are shown, the dialog is cancelled rather than left open, so the
			// caller of Create receives null.
			_mudDialog.Cancel();
		}
	}

	#endregion Event Handlers
}
