/*
 * Renders a read-only summary of a journal (department, name, QM code and, optionally, who locked
 * it and when) followed by a full-width submit button. The parent supplies the journal, localizer,
 * texts and colours as parameters and receives the journal back through OnSubmit when the button
 * is clicked. Submit either raises OnSubmit at once or first shows a confirmation dialog through
 * the injected dialog service and raises it only on a positive answer. The render tree is built by
 * hand in BuildRenderTree rather than from markup.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals.Components;

public class JournalOperationForm : ComponentBase
{
	/// <summary>
	/// Each sequence number is a fixed literal tied to one source position so the renderer can diff
	/// successive renders; a new element needs its own unused number rather than a renumbering of
	/// the others.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");

		builder.OpenComponent<DepartmentInput>(1);
		builder.AddComponentParameter(2, "Label", Localizer["Department"].Value);
		builder.AddComponentParameter(3, "ReadOnly", true);
		// The value goes out as a nullable Guid, while ValueChanged and ValueExpression are typed
		// on plain Guid and both point at Journal.DepartmentId; a change raised by the input is
		// written straight into the Journal instance the parent passed in.
		builder.AddComponentParameter(4, "Value", (Guid?)Journal.DepartmentId);
		builder.AddComponentParameter(5, "ValueChanged",
			EventCallback.Factory.Create<Guid>(this, value => Journal.DepartmentId = value));
		builder.AddComponentParameter(6, "ValueExpression", (Expression<Func<Guid>>)(() => Journal.DepartmentId));
		builder.CloseComponent();

		builder.OpenComponent<MudTextField<string>>(7);
		builder.AddComponentParameter(8, "Value", Journal.Name);
		builder.AddComponentParameter(9, "Class", "my-4 mud-input-required");
		builder.AddComponentParameter(10, "Label", Localizer["Name"].Value);
		builder.AddComponentParameter(11, "Variant", Variant.Outlined);
		builder.AddComponentParameter(12, "Margin", Margin.Dense);
		builder.AddComponentParameter(13, "Required", true);
		builder.AddComponentParameter(14, "Clearable", false);
		builder.AddComponentParameter(15, "ReadOnly", true);
		builder.CloseComponent();

		builder.OpenComponent<MudTextField<string>>(16);
		builder.AddComponentParameter(17, "Value", Journal.QMCode);
		builder.AddComponentParameter(18, "Class", "my-4 mud-input-required");
		builder.AddComponentParameter(19, "Label", Localizer["QM-Code"].Value);
		builder.AddComponentParameter(20, "Variant", Variant.Outlined);
		builder.AddComponentParameter(21, "Margin", Margin.Dense);
		builder.AddComponentParameter(22, "Clearable", false);
		builder.AddComponentParameter(23, "ReadOnly", true);
		builder.CloseComponent();

		// The locked-by and locked-on fields render only when the parent sets
		// ShowLockedInformation. Their sequence numbers 24 to 39 stay reserved, so the button
		// keeps 40 onwards whether or not this branch runs.
		if (ShowLockedInformation)
		{
			builder.OpenComponent<MudTextField<string>>(24);
			builder.AddComponentParameter(25, "Value", Journal.LockedByName);
			builder.AddComponentParameter(26, "Class", "my-4 mud-input-required");
			builder.AddComponentParameter(27, "Label", Localizer["Locked by"].Value);
			builder.AddComponentParameter(28, "Variant", Variant.Outlined);
			builder.AddComponentParameter(29, "Margin", Margin.Dense);
			builder.AddComponentParameter(30, "Clearable", false);
			builder.AddComponentParameter(31, "ReadOnly", true);
			builder.CloseComponent();

			// The generic argument matches LockedOn's nullable DateTimeOffset type, so the field
			// is bound to the value directly instead of to a preformatted string.
			builder.OpenComponent<MudTextField<DateTimeOffset?>>(32);
			builder.AddComponentParameter(33, "Value", Journal.LockedOn);
			builder.AddComponentParameter(34, "Class", "my-4 mud-input-required");
			builder.AddComponentParameter(35, "Label", Localizer["Locked on"].Value);
			builder.AddComponentParameter(36, "Variant", Variant.Outlined);
			builder.AddComponentParameter(37, "Margin", Margin.Dense);
			builder.AddComponentParameter(38, "Clearable", false);
			builder.AddComponentParameter(39, "ReadOnly", true);
			builder.CloseComponent();
		}

		builder.OpenComponent<MudButton>(40);
		builder.AddComponentParameter(41, "Variant", Variant.Filled);
		builder.AddComponentParameter(42, "ButtonType", ButtonType.Submit);
		builder.AddComponentParameter(43, "Color", SubmitButtonColor);
		builder.AddComponentParameter(44, "FullWidth", true);
		builder.AddComponentParameter(45, "Class", "my-4 min-height-button-size");
		// A click runs Submit, which decides whether a confirmation dialog comes first;
		// DisableSubmitButton from the parent can block this.
		builder.AddComponentParameter(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
		builder.AddComponentParameter(47, "Disabled", DisableSubmitButton);
		// The button content is a lock icon followed by SubmitButtonText.
		builder.AddAttribute(48, "ChildContent", (RenderFragment)(buttonBuilder =>
		{
			buttonBuilder.OpenComponent<MudIcon>(49);
			buttonBuilder.AddComponentParameter(50, "Icon", DrasalixIcons.Lock);
			buttonBuilder.CloseComponent();

			buttonBuilder.OpenComponent<MudText>(51);
			buttonBuilder.AddAttribute(52, "ChildContent", (RenderFragment)(textBuilder =>
			{
				textBuilder.AddContent(53, SubmitButtonText);
			}));
			buttonBuilder.CloseComponent();
		}));
		builder.CloseComponent();

		builder.CloseElement();
	}

	/// <summary>
	/// Localizer and Journal are read during every render, so the parent must set both before the
	/// first render or BuildRenderTree fails on a null reference.
	/// </summary>
	[Parameter]
	public IStringLocalizer Localizer { get; set; } = default!;

	[Parameter]
	public JournalResponse Journal { get; set; } = default!;

	[Parameter]
	public EventCallback<JournalResponse> OnSubmit { get; set; }

	[Parameter]
	public bool DisableSubmitButton { get; set; } = false;

	[Parameter]
	public bool ShowLockedInformation { get; set; } = false;

	[Parameter]
	public string SubmitButtonText { get; set; } = default!;

	[Parameter]
	public string SubmitButtonIcon { get; set; } = default!;

	/// <summary>
	/// When true, the four ConfirmDialog parameters below supply the dialog's title, message,
	/// confirm-button text and colour.
	/// </summary>
	[Parameter]
	public bool ShowConfirmDialogBeforeSubmit { get; set; } = false;

	[Parameter]
	public string ConfirmDialogTitle { get; set; } = default!;

	[Parameter]
	public string ConfirmDialogContentMessage { get; set; } = default!;

	[Parameter]
	public string ConfirmDialogSuccessButtonText { get; set; } = default!;

	[Parameter]
	public Color SubmitButtonColor { get; set; } = Color.Success;

	[Parameter]
	public Color ConfirmDialogButtonColor { get; set; } = Color.Success;

	/// <summary>
	/// The OnSubmit callback gets the same Journal object that is displayed, including any
	/// DepartmentId written back by the department input.
	/// </summary>
	private async Task Submit()
	{
		if (!ShowConfirmDialogBeforeSubmit)
		{
			await OnSubmit.InvokeAsync(Journal);

			return;
		}

		// The dialog result is a boolean; when it is false, Submit returns without calling
		// OnSubmit and without any further message.
		var confirmDialogResult = await ConfirmDialog.Create(_dialogService, ConfirmDialogTitle, ConfirmDialogContentMessage,
			ConfirmDialogButtonColor, ConfirmDialogSuccessButtonText);
		if (confirmDialogResult)
		{
			await OnSubmit.InvokeAsync(Journal);
		}
	}

	/// <summary>
	/// Of the injected services, only _dialogService is used by the code in this component, and
	/// only in Submit.
	/// </summary>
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
}
