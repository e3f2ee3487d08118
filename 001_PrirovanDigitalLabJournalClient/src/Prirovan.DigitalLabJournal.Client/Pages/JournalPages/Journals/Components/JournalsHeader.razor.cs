/*
 * Renders the filter and action bar above a journals list, building the render tree in code
 * instead of Razor markup. It shows a localized title, an add button shown only to users who meet
 * the journal-create policy, a status select, department and group inputs, and a refresh button.
 * The header stores no filter state of its own: the current values come in as parameters, and each
 * change goes straight to the matching Changed callback. The parent must therefore keep the new
 * value and pass it back for the control to show it. Add and refresh clicks are forwarded to
 * callbacks supplied by the parent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using System.Linq;
using System.Security.Claims;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Application.Departments;
using Prirovan.DigitalLabJournal.Application.Groups;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals.Components;

public class JournalsHeader : ComponentBase
{
	/// <summary>
	/// Sequence numbers are fixed literals in source order so Blazor's diff can match frames
	/// between renders. New frames need new unique literals, not computed values.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");

		builder.OpenComponent<MudPaper>(1);
		builder.AddComponentParameter(2, "Class", "d-flex flex-grow-1 flex-lg-row flex-column align-lg-center gap-4 pa-4 mb-4");
		// The nested fragments run when MudPaper renders its child content, so they read the
		// parameter values current at that render.
		builder.AddAttribute(3, "ChildContent", (RenderFragment)(paperBuilder =>
		{
			paperBuilder.OpenComponent<MudText>(4);
			paperBuilder.AddComponentParameter(5, "Typo", Typo.h5);
			paperBuilder.AddComponentParameter(6, "Class", "d-flex align-center");
			paperBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(titleBuilder =>
			{
				titleBuilder.OpenComponent<MudIcon>(8);
				titleBuilder.AddComponentParameter(9, "Icon", DrasalixIcons.Journal);
				titleBuilder.AddComponentParameter(10, "Class", "mr-1");
				titleBuilder.CloseComponent();
				titleBuilder.AddContent(11, _localizer["Journals"].Value);
			}));
			paperBuilder.CloseComponent();

			paperBuilder.OpenComponent<AuthorizeView>(12);
			paperBuilder.AddComponentParameter(13, "Policy", "Permissions.Journals.Create");
			// AuthorizeView renders this fragment only when the named policy succeeds, and nothing
			// otherwise. The policy string must match a policy registered with the authorization
			// services. The authentication-state context is not used.
			paperBuilder.AddAttribute(14, "ChildContent", (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
			{
				authorizedBuilder.OpenComponent<MudButton>(15);
				// With this header as receiver, the header re-renders after the parent's callback
				// completes. If the parent never set OnAddJournal, the default EventCallback does
				// nothing.
				authorizedBuilder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddJournal));
				authorizedBuilder.AddComponentParameter(17, "Size", Size.Large);
				authorizedBuilder.AddComponentParameter(18, "Variant", Variant.Outlined);
				authorizedBuilder.AddComponentParameter(19, "Color", Color.Primary);
				authorizedBuilder.AddAttribute(20, "ChildContent", (RenderFragment)(addButtonBuilder =>
				{
					addButtonBuilder.OpenComponent<MudIcon>(21);
					addButtonBuilder.AddComponentParameter(22, "Icon", DrasalixIcons.Add);
					addButtonBuilder.CloseComponent();

					addButtonBuilder.OpenComponent<MudText>(23);
					addButtonBuilder.AddAttribute(24, "ChildContent", (RenderFragment)(textBuilder =>
					{
						textBuilder.AddContent(25, _localizer["Journal"].Value);
					}));
					addButtonBuilder.CloseComponent();
				}));
				authorizedBuilder.CloseComponent();
			}));
			paperBuilder.CloseComponent();

			// A nullable item type lets the Clearable select produce null, which stands for no
			// status chosen.
			paperBuilder.OpenComponent<MudSelect<JournalStatus?>>(26);
			// This is a one-way value: picking an item only raises ValueChanged. The shown
			// selection changes once the parent passes the new status back in.
			paperBuilder.AddComponentParameter(27, "Value", JournalStatus);
			paperBuilder.AddComponentParameter(28, "ValueChanged",
				EventCallback.Factory.Create<JournalStatus?>(this, JournalStatusChangedHandler));
			paperBuilder.AddComponentParameter(29, "Label", _localizer["Status"].Value);
			paperBuilder.AddComponentParameter(30, "Variant", Variant.Outlined);
			paperBuilder.AddComponentParameter(31, "Margin", Margin.Dense);
			paperBuilder.AddComponentParameter(32, "Clearable", true);
			paperBuilder.AddComponentParameter(33, "ReadOnly", false);
			paperBuilder.AddComponentParameter(34, "FullWidth", true);
			paperBuilder.AddAttribute(35, "ChildContent", (RenderFragment)(selectBuilder =>
			{
				// One item is added per enum member in declaration order. The member name is the
				// localizer key, so a new member needs a resource entry. Without one, the default
				// localizer returns the key name itself as the text.
				foreach (var journalStatus in Enum.GetValues(typeof(JournalStatus)).Cast<JournalStatus>())
				{
					selectBuilder.OpenComponent<MudSelectItem<JournalStatus?>>(36);
					selectBuilder.AddComponentParameter(37, "Value", (JournalStatus?)journalStatus);
					selectBuilder.AddAttribute(38, "ChildContent", (RenderFragment)(itemBuilder =>
					{
						// The foreach variable is a fresh variable on each iteration, so each
						// item's lambda shows its own status name, not the last one.
						itemBuilder.AddContent(39, _localizer[journalStatus.ToString()].Value);
					}));
					selectBuilder.CloseComponent();
				}
			}));
			paperBuilder.CloseComponent();

			paperBuilder.OpenComponent<DepartmentInput>(40);
			paperBuilder.AddComponentParameter(41, "Label", _localizer["Department"].Value);
			paperBuilder.AddComponentParameter(42, "Required", false);
			paperBuilder.AddComponentParameter(43, "Department", Department);
			// The department input reports changes here, and the handler passes them straight on
			// to the parent.
			paperBuilder.AddComponentParameter(44, "DepartmentChanged",
				EventCallback.Factory.Create<DepartmentResponse?>(this, DepartmentChangedHandler));
			paperBuilder.CloseComponent();

			paperBuilder.OpenComponent<GroupInput>(45);
			paperBuilder.AddComponentParameter(46, "Label", _localizer["Group"].Value);
			paperBuilder.AddComponentParameter(47, "Required", false);
			paperBuilder.AddComponentParameter(48, "Group", Group);
			paperBuilder.AddComponentParameter(49, "GroupChanged",
				EventCallback.Factory.Create<GroupResponse?>(this, GroupChangedHandler));
			paperBuilder.CloseComponent();

			paperBuilder.OpenComponent<MudButton>(50);
			paperBuilder.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRefresh));
			paperBuilder.AddComponentParameter(52, "Size", Size.Large);
			paperBuilder.AddComponentParameter(53, "Variant", Variant.Outlined);
			paperBuilder.AddComponentParameter(54, "Color", Color.Primary);
			paperBuilder.AddAttribute(55, "ChildContent", (RenderFragment)(refreshButtonBuilder =>
			{
				refreshButtonBuilder.OpenComponent<MudIcon>(56);
				refreshButtonBuilder.AddComponentParameter(57, "Icon", DrasalixIcons.Refresh);
				refreshButtonBuilder.CloseComponent();

				refreshButtonBuilder.OpenComponent<MudText>(58);
				refreshButtonBuilder.AddAttribute(59, "ChildContent", (RenderFragment)(textBuilder =>
				{
					textBuilder.AddContent(60, _localizer["Refresh"].Value);
				}));
				refreshButtonBuilder.CloseComponent();
			}));
			paperBuilder.CloseComponent();
		}));
		builder.CloseComponent();

		builder.CloseElement();
	}

	[Parameter]
	public JournalStatus? JournalStatus { get; set; }

	[Parameter]
	public EventCallback<JournalStatus?> JournalStatusChanged { get; set; }

	[Parameter]
	public DepartmentResponse? Department { get; set; }

	[Parameter]
	public EventCallback<DepartmentResponse?> DepartmentChanged { get; set; }

	[Parameter]
	public GroupResponse? Group { get; set; }

	[Parameter]
	public EventCallback<GroupResponse?> GroupChanged { get; set; }

	/// <summary>
	/// Raised by the refresh button with no arguments. Reloading the list is left entirely to the
	/// parent.
	/// </summary>
	[Parameter]
	public EventCallback OnRefresh { get; set; }

	[Parameter]
	public EventCallback OnAddJournal { get; set; }

	/// <summary>
	/// Forwards the value unchanged. When no parent handler is attached, InvokeAsync completes
	/// without doing anything, so clearing or picking a department has no effect.
	/// </summary>
	private async Task DepartmentChangedHandler(DepartmentResponse? department)
	{
		await DepartmentChanged.InvokeAsync(department);
	}

	private async Task JournalStatusChangedHandler(JournalStatus? journalStatus)
	{
		await JournalStatusChanged.InvokeAsync(journalStatus);
	}

	private async Task GroupChangedHandler(GroupResponse? groupResponse)
	{
		await GroupChanged.InvokeAsync(groupResponse);
	}

	/// <summary>
	/// Typed to JournalsPage, so every label here is looked up in that page's resources, not in
	/// resources of its own.
	/// </summary>
	[Inject]
	private IStringLocalizer<JournalsPage> _localizer { get; set; } = default!;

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
