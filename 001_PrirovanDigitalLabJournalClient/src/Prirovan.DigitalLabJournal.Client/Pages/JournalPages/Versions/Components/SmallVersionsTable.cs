/*
 * Renders a compact, paged grid of a journal's versions, with one row of action buttons per
 * version. The parent supplies the journal, its version list and edit/delete callbacks. On
 * initialization the component reads the user's permissions and picks the version with the highest
 * index as the last version. The render then uses those fields to decide which buttons appear,
 * which are disabled, and which tooltip each shows. Only the last version's row can have enabled
 * edit or delete buttons. The entry button is enabled only on the row of the journal's active
 * version.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Journals;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Versions;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Versions.Components
{
    /// <summary>
    /// Inherits cancellation support from CancelableComponent and builds its markup in code rather
    /// than from a template.
    /// </summary>
    public class SmallVersionsTable : Prirovan.DigitalLabJournal.Client.Components.CancelableComponent
    {
        /// <summary>
        /// Each builder call carries a fixed sequence number that the renderer uses to match frames
        /// between renders, so numbers must stay unique and unchanged when lines are added or
        /// moved.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudDataGrid<JournalVersionResponse>>(0);
            // The grid binds directly to the parent's list, so each re-render shows that list's
            // current contents.
            __builder.AddComponentParameter(1, "Items", JournalVersions);
            // Breakpoint.Always makes the grid use its small-screen layout at every width.
            __builder.AddComponentParameter(2, "Breakpoint", Breakpoint.Always);
            __builder.AddComponentParameter(3, "Dense", true);
            // The column order here is the order shown; each PropertyColumn reads one property
            // through its expression and uses the localized title.
            __builder.AddComponentParameter(4, "Columns", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<PropertyColumn<JournalVersionResponse, int>>(5);
                __builder2.AddComponentParameter(6, "Title", _localizer["Version"].Value);
                __builder2.AddComponentParameter(7, "Property", (Expression<Func<JournalVersionResponse, int>>)(x => x.VersionIndex));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(8, "\r\n        ");
                __builder2.OpenComponent<PropertyColumn<JournalVersionResponse, string>>(9);
                __builder2.AddComponentParameter(10, "Title", _localizer["Description"].Value);
                __builder2.AddComponentParameter(11, "Property", (Expression<Func<JournalVersionResponse, string>>)(x => x.Description));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(12, "\r\n        ");
                __builder2.OpenComponent<PropertyColumn<JournalVersionResponse, string>>(13);
                __builder2.AddComponentParameter(14, "Title", _localizer["Execution interval"].Value);
                __builder2.AddComponentParameter(15, "Property", (Expression<Func<JournalVersionResponse, string>>)(x => x.ExecutionInterval));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(16, "\r\n        ");
                __builder2.OpenComponent<PropertyColumn<JournalVersionResponse, DateTimeOffset?>>(17);
                __builder2.AddComponentParameter(18, "Title", _localizer["Valid from"].Value);
                __builder2.AddComponentParameter(19, "Property", (Expression<Func<JournalVersionResponse, DateTimeOffset?>>)(x => x.ValidFrom));
                // The quotes keep the dots literal, so the output is a two-digit day, month and
                // year separated by dots whatever the culture's date separator.
                __builder2.AddComponentParameter(20, "Format", "dd'.'MM'.'yy");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(21, "\r\n        ");
                __builder2.OpenComponent<PropertyColumn<JournalVersionResponse, DateTimeOffset?>>(22);
                __builder2.AddComponentParameter(23, "Title", _localizer["Released on"].Value);
                __builder2.AddComponentParameter(24, "Property", (Expression<Func<JournalVersionResponse, DateTimeOffset?>>)(x => x.ReleasedOn));
                // Quoting ':' the same way keeps a literal colon between hours and minutes instead
                // of the culture's time separator.
                __builder2.AddComponentParameter(25, "Format", "dd'.'MM'.'yy HH':'mm");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(26, "\r\n        ");
                __builder2.OpenComponent<PropertyColumn<JournalVersionResponse, string>>(27);
                __builder2.AddComponentParameter(28, "Title", _localizer["Released by"].Value);
                // The expression reaches through AggregatedData, so that object must be present on
                // every row for the column to render.
                __builder2.AddComponentParameter(29, "Property", (Expression<Func<JournalVersionResponse, string>>)(x => x.AggregatedData.ReleasedByName));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(30, "\r\n        ");
                __builder2.OpenComponent<TemplateColumn<JournalVersionResponse>>(31);
                __builder2.AddComponentParameter(32, "Title", _localizer["Actions"].Value);
                // Builds the actions cell for each row; context.Item is the row's version and is
                // passed to every check below.
                __builder2.AddComponentParameter(33, "CellTemplate", (RenderFragment<CellContext<JournalVersionResponse>>)((CellContext<JournalVersionResponse> context) => (__builder3) => {
                    __builder3.OpenElement(34, "div");
                    __builder3.AddAttribute(35, "class", "d-flex flex-row gap-1");
                    __builder3.OpenComponent<MudTooltip>(36);
                    __builder3.AddComponentParameter(37, "Text", _localizer["Entry"].Value);
                    __builder3.AddAttribute(38, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MudIconButton>(39);
                        // The link targets the journal, not the row's version; which version
                        // receives the entry is decided by the disabled check on the next line.
                        __builder4.AddComponentParameter(40, "Href", _clientUrls.AddRowPage(Journal.Id));
                        // Example: for an unlocked journal whose active version id is 7, only the
                        // row with id 7 has this button enabled.
                        __builder4.AddComponentParameter(41, "Disabled", CheckJournalIsLockedOrDoesNotHaveActiveVersion(Journal, context.Item));
                        __builder4.AddComponentParameter(42, "Size", Size.Small);
                        __builder4.AddComponentParameter(43, "Variant", Variant.Outlined);
                        __builder4.AddComponentParameter(44, "Icon", DrasalixIcons.Add);
                        __builder4.AddComponentParameter(45, "Color", Color.Primary);
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(46, "\r\n\r\n                    ");
                    __builder3.OpenComponent<MudTooltip>(47);
                    __builder3.AddComponentParameter(48, "Text", _localizer["Entries"].Value);
                    __builder3.AddAttribute(49, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MudIconButton>(50);
                        // Unlike the entry button, this link is never disabled and includes the
                        // row's version id.
                        __builder4.AddComponentParameter(51, "Href", _clientUrls.JournalRowsPage(Journal.Id, context.Item.Id));
                        __builder4.AddComponentParameter(52, "Size", Size.Small);
                        __builder4.AddComponentParameter(53, "Variant", Variant.Outlined);
                        __builder4.AddComponentParameter(54, "Icon", DrasalixIcons.Entries);
                        __builder4.AddComponentParameter(55, "Color", Color.Default);
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();

                    // The edit and delete buttons are emitted only when the user holds the edit or
                    // the release permission; inside, each button is further limited by its own
                    // policy view.
                    if (_userHasAccessToEditVersion || _userHasAccessToReleaseVersion)
                    {
                        __builder3.OpenComponent<AuthorizeView>(56);
                        __builder3.AddComponentParameter(57, "Policy", "Permissions.Versions.Edit");
                        __builder3.AddAttribute(58, "ChildContent", (RenderFragment<AuthenticationState>)((AuthenticationState EditVersionContext) => (__builder4) => {
                            __builder4.OpenComponent<MudTooltip>(59);
                            __builder4.AddComponentParameter(60, "Text", _localizer[GetEditOrReleaseToolTipText(context.Item)].Value);
                            __builder4.AddAttribute(61, "ChildContent", (RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<MudIconButton>(62);
                                __builder5.AddComponentParameter(63, "Icon", DrasalixIcons.Edit);
                                // The callback carries no row, so the parent is not told which
                                // version was clicked; this button can only be enabled on the last
                                // version's row.
                                __builder5.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnEdit.InvokeAsync()));
                                __builder5.AddComponentParameter(65, "Size", Size.Small);
                                __builder5.AddComponentParameter(66, "Variant", Variant.Outlined);
                                __builder5.AddComponentParameter(67, "Color", Color.Warning);
                                // The button can appear yet be disabled; the tooltip above
                                // explains the reason through the matching text method.
                                __builder5.AddComponentParameter(68, "Disabled", CheckEditOrReleaseVersionButtonShouldDisable(context.Item));
                                __builder5.CloseComponent();
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();

                        __builder3.OpenComponent<AuthorizeView>(69);
                        __builder3.AddComponentParameter(70, "Policy", "Permissions.Versions.Delete");
                        __builder3.AddAttribute(71, "ChildContent", (RenderFragment<AuthenticationState>)((AuthenticationState DeleteVersionContext) => (__builder4) => {
                            __builder4.OpenComponent<MudTooltip>(72);
                            __builder4.AddComponentParameter(73, "Text", _localizer[GetDeleteToolTipText(context.Item)].Value);
                            __builder4.AddAttribute(74, "ChildContent", (RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<MudIconButton>(75);
                                __builder5.AddComponentParameter(76, "Icon", DrasalixIcons.Delete);
                                __builder5.AddComponentParameter(77, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnDelete.InvokeAsync()));
                                __builder5.AddComponentParameter(78, "Size", Size.Small);
                                __builder5.AddComponentParameter(79, "Variant", Variant.Outlined);
                                __builder5.AddComponentParameter(80, "Color", Color.Error);
                                __builder5.AddComponentParameter(81, "Disabled", CheckDeleteVersionButtonShouldDisable(context.Item));
                                __builder5.CloseComponent();
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }

                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
            }));
            // Shown in place of rows when the list is empty.
            __builder.AddComponentParameter(82, "NoRecordsContent", (RenderFragment)((__builder2) => {
                __builder2.AddContent(83, _localizer["No records available"].Value);
            }));
            __builder.AddComponentParameter(84, "PagerContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<MudDataGridPager<JournalVersionResponse>>(85);
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }

        /// <summary>
        /// Injected services: only the localizer, the authentication provider and the URL builder
        /// are read in this component's code.
        /// </summary>
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private JournalsManager _journalsManager { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private IStringLocalizer<VersionsPage> _localizer { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private AuthenticationStateProvider _authenticationStateProvider { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private NavigationHistory _navigationHistory { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private NavigationManager _navigationManager { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private ISnackbar _snackbar { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private IDialogService _dialogService { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private IBreadcrumbService _breadcrumbService { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private ClientNavigationUrls _clientUrls { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private IAppStateManager _appStateManager { get; set; } = default!;
        
        /// <summary>
        /// Set once in OnInitializedAsync from the user's claims; both stay false until then.
        /// </summary>
        private bool _userHasAccessToEditVersion = false;
        private bool _userHasAccessToReleaseVersion = false;
        /// <summary>
        /// Version with the highest VersionIndex; null when the list is empty. Computed only at
        /// initialization, so it is not recalculated if the parent later passes a different list.
        /// </summary>
        private JournalVersionResponse _lastVersion;
        /// <summary>
        /// Word inserted into tooltips; it becomes "Edit or release" only when the user holds both
        /// permissions and otherwise keeps "Edit".
        /// </summary>
        private string _editOrReleaseButtonText = "Edit";

        /// <summary>
        /// Its IsLocked flag, active version data and Id drive the button states and URLs.
        /// </summary>
        [Parameter]
        public JournalResponse Journal { get; set; }

        /// <summary>
        /// Must be non-null before initialization, because MaxBy is called on it there.
        /// </summary>
        [Parameter]
        public List<JournalVersionResponse> JournalVersions { get; set; }

        [Parameter] public EventCallback OnEdit { get; set; }

        [Parameter] public EventCallback OnDelete { get; set; }

        /// <summary>
        /// The base class's initialization runs first, before any of this component's state is set.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // The user is read once here, so permission changes during the component's lifetime
            // are not reflected until it is created again.
            var authState = await _authenticationStateProvider.GetAuthenticationStateAsync();
            _userHasAccessToEditVersion = authState.User.HasPermission("Permissions.Versions.Edit");
            _userHasAccessToReleaseVersion = authState.User.HasPermission("Permissions.Versions.Release");

            // Example: with indices 1, 2 and 3, the version with index 3 becomes the last version
            // and is the only row whose edit and delete buttons may be enabled.
            _lastVersion = JournalVersions.MaxBy(o => o.VersionIndex);

            // Must run after both permission flags are set, because it reads them.
            ConfigureEditOrReleaseButtonText();
        }

        private void ConfigureEditOrReleaseButtonText()
        {
            // With both permissions the text covers both actions; the Edit-only branch sets the
            // same value the field starts with.
            if (_userHasAccessToEditVersion && _userHasAccessToReleaseVersion)
            {
                _editOrReleaseButtonText = "Edit or release";
            }
            else if (_userHasAccessToEditVersion)
            {
                _editOrReleaseButtonText = "Edit";
            }
        }

        /// <summary>
        /// Returns true, meaning disabled, unless the journal is open and the given version is its
        /// active one.
        /// </summary>
        private bool CheckJournalIsLockedOrDoesNotHaveActiveVersion(JournalResponse journal, JournalVersionResponse version)
        {
            // Only a true IsLocked counts as locked and only an explicit false HasActiveVersion
            // counts as missing; the id comparison then rejects every row except the active
            // version.
            return journal.IsLocked == true || journal.AggregatedData.HasActiveVersion == false || journal.AggregatedData.ActiveVersionId != version.Id;
        }

        /// <summary>
        /// Checks run in the same order as the disable check, so the tooltip states the first rule
        /// that blocks the button.
        /// </summary>
        private string GetEditOrReleaseToolTipText(JournalVersionResponse version)
        {
            // Example: with "Edit or release" as the word and a row that is not the last version,
            // this returns "Only Edit or release of last version is allowed"; the string is then
            // used as a localization key.
            if (version.Id != _lastVersion.Id)
            {
                return $"Only {_editOrReleaseButtonText} of last version is allowed";
            }
                
            // When this check fails on the last version, the journal is locked or the version is
            // released and not editable.
            if (CheckEditOrReleaseVersionButtonShouldDisable(version))
            {
                return $"Version has row and {_editOrReleaseButtonText} is not allowed.";
            }

            return _editOrReleaseButtonText;
        }
        /// <summary>
        /// Returns true, meaning disabled; the ordering means non-last rows are rejected before any
        /// release state is read.
        /// </summary>
        private bool CheckEditOrReleaseVersionButtonShouldDisable(JournalVersionResponse version)
        {
            // A locked journal, an empty list, or any row other than the last version disables the
            // button.
            if (Journal.IsLocked == true || _lastVersion is null || version.Id != _lastVersion.Id)
            {
                return true;
            }

            // A released version stays editable only while EditableVersion is true; an unreleased
            // version always passes this check.
            if (version.ReleasedOn is not null && version.EditableVersion == false)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same first gate as the edit check, then relies only on the version's
        /// DelitableVersion flag, regardless of release state.
        /// </summary>
        private bool CheckDeleteVersionButtonShouldDisable(JournalVersionResponse version)
        {
            if (Journal.IsLocked == true || _lastVersion is null || version.Id != _lastVersion.Id)
            {
                return true;
            }

            // Only an explicit false blocks deletion here.
            if (version.DelitableVersion == false)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirrors GetEditOrReleaseToolTipText but with fixed wording, since deletion has no
        /// permission-dependent word.
        /// </summary>
        private string GetDeleteToolTipText(JournalVersionResponse version)
        {
            if (version.Id != _lastVersion.Id)
            {
                return "Only delete of last version is allowed";
            }

            // For the last version this check fails only on a locked journal or a false
            // DelitableVersion.
            if (CheckDeleteVersionButtonShouldDisable(version))
            {
                return "Version has row and delete is not allowed";
            }

            return $"Delete";
        }
    }
}
