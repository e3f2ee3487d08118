/*
 * Shows a journal's versions in a paged, sortable, filterable grid with one row per version, links
 * to add a row or open a version's rows, and edit and delete buttons that are enabled for the
 * newest version alone. OnInitializedAsync reads the user's permissions, picks the version with
 * the highest VersionIndex and sets the edit wording, then marks the component initialized;
 * BuildRenderTree draws nothing until that flag is set. Each row's enabled states and tooltip
 * texts come from the Check and Get helpers, which compare the row against the journal's lock
 * state, its active version and the cached last version. Edit and delete clicks go to the parent
 * through OnEdit and OnDelete.
 */
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.Journals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Journals;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;
using Microsoft.AspNetCore.Components.Authorization;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Versions.Components;

/// <summary>
/// Builds its markup by hand in BuildRenderTree, so each sequence number passed to the builder must
/// stay a fixed literal; Blazor uses these numbers to match old and new render output, and reusing
/// or computing them breaks diffing.
/// </summary>
public class VersionsTable : CancelableComponent
{
    /// <summary>
    /// Set once in OnInitializedAsync from the user's claims; together with the release flag it
    /// decides whether the Action column is rendered.
    /// </summary>
    private bool _userHasAccessToEditVersion;
    private bool _userHasAccessToReleaseVersion;
    /// <summary>
    /// Bound two-way to the grid's PageSize; starts at 15, the first entry of _pageSizes.
    /// </summary>
    private int _pageSize = 15;
    private int _currentPage = 1;
    /// <summary>
    /// Choices offered in the pager; the null entry is passed to the pager alongside 15, 30 and 50.
    /// </summary>
    private List<int?> _pageSizes = [15, 30, 50, null];
    /// <summary>
    /// Version with the highest VersionIndex, computed once at initialization; it is null when
    /// JournalVersions is empty, and every edit/delete check treats null as disabled.
    /// </summary>
    private JournalVersionResponse _lastVersion;
    /// <summary>
    /// Set in a finally block so the grid still renders after initialization fails; until then
    /// BuildRenderTree emits nothing.
    /// </summary>
    private bool _isInitialized;
    /// <summary>
    /// Used both as the tooltip on an enabled edit button and inside the disabled-state messages,
    /// so changing it changes all three texts and the localizer keys they become.
    /// </summary>
    private string _editOrReleaseButtonText = "Edit";

    /// <summary>
    /// Supplies the Id for every link and the lock and active-version state read by the Check
    /// methods.
    /// </summary>
    [Parameter]
    public JournalResponse Journal { get; set; }

    /// <summary>
    /// Read once at initialization to find the last version, and passed to the grid as its data on
    /// each render.
    /// </summary>
    [Parameter]
    public List<JournalVersionResponse> JournalVersions { get; set; }

    /// <summary>
    /// Raised with no arguments when an edit button is clicked, so the clicked row is not passed
    /// on.
    /// </summary>
    [Parameter]
    public EventCallback OnEdit { get; set; }

    [Parameter]
    public EventCallback OnDelete { get; set; }

    /// <summary>
    /// Renders a div holding a Telerik root component, which wraps the grid; the grid's settings
    /// and columns are supplied as nested render fragments.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_isInitialized)
        {
            builder.OpenElement(0, "div");
            builder.OpenComponent<Telerik.Blazor.Components.TelerikRootComponent>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<Telerik.Blazor.Components.TelerikGrid<JournalVersionResponse>>(3);
                gridBuilder.AddComponentParameter(4, "Pageable", true);
                gridBuilder.AddComponentParameter(5, "Sortable", true);
                gridBuilder.AddComponentParameter(6, "Groupable", false);
                gridBuilder.AddComponentParameter(7, "Reorderable", true);
                gridBuilder.AddComponentParameter(8, "Resizable", true);
                gridBuilder.AddComponentParameter(9, "FilterMode", Telerik.Blazor.GridFilterMode.FilterRow);
                gridBuilder.AddComponentParameter(10, "EditMode", Telerik.Blazor.GridEditMode.None);
                // The grid pages, sorts and filters this list itself; nothing here requests data
                // page by page.
                gridBuilder.AddComponentParameter(11, "Data", (IEnumerable<JournalVersionResponse>)JournalVersions);
                gridBuilder.AddComponentParameter(12, "PageSize", _pageSize);
                // Two-way binding: when the user picks a page size, the grid calls back, the value
                // is written into _pageSize and the component re-renders with it.
                gridBuilder.AddComponentParameter(13, "PageSizeChanged", EventCallback.Factory.Create<int>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, value => _pageSize = value, _pageSize)));
                gridBuilder.AddComponentParameter(14, "Page", _currentPage);
                // Same pattern as the page size, keeping _currentPage in step with the pager so a
                // re-render does not jump back to page 1.
                gridBuilder.AddComponentParameter(15, "PageChanged", EventCallback.Factory.Create<int>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, value => _currentPage = value, _currentPage)));
                // Pager shows numbered buttons, at most 5 at a time, below the grid, with the page
                // size choices from _pageSizes.
                gridBuilder.AddAttribute(16, "GridSettings", (RenderFragment)(settingsBuilder =>
                {
                    settingsBuilder.OpenComponent<Telerik.Blazor.Components.GridPagerSettings>(17);
                    settingsBuilder.AddComponentParameter(18, "InputType", Telerik.Blazor.PagerInputType.Buttons);
                    settingsBuilder.AddComponentParameter(19, "PageSizes", _pageSizes);
                    settingsBuilder.AddComponentParameter(20, "ButtonCount", 5);
                    settingsBuilder.AddComponentParameter(21, "Adaptive", true);
                    settingsBuilder.AddComponentParameter(22, "Position", Telerik.Blazor.PagerPosition.Bottom);
                    settingsBuilder.CloseComponent();
                }));
                // Column order here is the display order: action links, Version, Description,
                // Execution interval, Valid from, Released on, Released by, then the Action column
                // when permitted.
                gridBuilder.AddAttribute(23, "GridColumns", (RenderFragment)(columnsBuilder =>
                {
                    columnsBuilder.OpenComponent<Telerik.Blazor.Components.GridColumn>(24);
                    columnsBuilder.AddComponentParameter(25, "Width", "220px");
                    columnsBuilder.AddComponentParameter(26, "Filterable", false);
                    columnsBuilder.AddComponentParameter(27, "TextAlign", (Telerik.Blazor.ColumnTextAlign?)Telerik.Blazor.ColumnTextAlign.Center);
                    columnsBuilder.AddComponentParameter(28, "Groupable", false);
                    // The grid hands the template an object, so it is cast back to
                    // JournalVersionResponse; the as cast gives null for any other type.
                    columnsBuilder.AddAttribute(29, "Template", (RenderFragment<object>)(context => cellBuilder =>
                    {
                        var version = context as JournalVersionResponse;

                        cellBuilder.OpenComponent<MudButton>(30);
                        // The add link depends on the journal alone, so every row points to the
                        // same add page; which rows may use it is decided by the Disabled flag
                        // below.
                        cellBuilder.AddComponentParameter(31, "Href", (string)_clientUrls.AddRowPage(Journal.Id));
                        // For example, with an unlocked journal whose active version Id is 7, the
                        // add button is enabled on the row with Id 7 and disabled on a row with Id
                        // 5.
                        cellBuilder.AddComponentParameter(32, "Disabled", CheckJournalIsLockedOrDoesNotHaveActiveVersion(Journal, version));
                        cellBuilder.AddComponentParameter(33, "Size", Size.Small);
                        cellBuilder.AddComponentParameter(34, "Variant", Variant.Outlined);
                        cellBuilder.AddComponentParameter(35, "Color", Color.Primary);
                        cellBuilder.AddAttribute(36, "ChildContent", (RenderFragment)(buttonBuilder =>
                        {
                            buttonBuilder.OpenComponent<MudIcon>(37);
                            buttonBuilder.AddComponentParameter(38, "Icon", DrasalixIcons.Add);
                            buttonBuilder.CloseComponent();
                            buttonBuilder.AddMarkupContent(39, "\r\n                                ");
                            buttonBuilder.OpenComponent<MudText>(40);
                            buttonBuilder.AddAttribute(41, "ChildContent", (RenderFragment)(textBuilder =>
                            {
                                textBuilder.AddContent(42, (string)_localizer["Entry"]);
                            }));
                            buttonBuilder.CloseComponent();
                        }));
                        cellBuilder.CloseComponent();
                        cellBuilder.AddMarkupContent(43, "\r\n                            ");
                        cellBuilder.OpenComponent<MudButton>(44);
                        // Unlike the add button, this link is never disabled and leads to the rows
                        // of the version in this row.
                        cellBuilder.AddComponentParameter(45, "Href", (string)_clientUrls.JournalRowsPage(Journal.Id, version.Id));
                        cellBuilder.AddComponentParameter(46, "Size", Size.Small);
                        cellBuilder.AddComponentParameter(47, "Variant", Variant.Outlined);
                        cellBuilder.AddComponentParameter(48, "Color", Color.Primary);
                        cellBuilder.AddAttribute(49, "ChildContent", (RenderFragment)(buttonBuilder =>
                        {
                            buttonBuilder.OpenComponent<MudIcon>(50);
                            buttonBuilder.AddComponentParameter(51, "Icon", DrasalixIcons.Entries);
                            buttonBuilder.CloseComponent();
                            buttonBuilder.AddMarkupContent(52, "\r\n                                ");
                            buttonBuilder.OpenComponent<MudText>(53);
                            buttonBuilder.AddComponentParameter(54, "Class", "ml-1");
                            buttonBuilder.AddAttribute(55, "ChildContent", (RenderFragment)(textBuilder =>
                            {
                                textBuilder.AddContent(56, (string)_localizer["Entries"]);
                            }));
                            buttonBuilder.CloseComponent();
                        }));
                        cellBuilder.CloseComponent();
                    }));
                    columnsBuilder.CloseComponent();
                    columnsBuilder.AddMarkupContent(57, "\r\n\r\n                    ");

                    columnsBuilder.OpenComponent<Telerik.Blazor.Components.GridColumn>(58);
                    // Field names are matched by name against JournalVersionResponse properties,
                    // so renaming a property without renaming the string breaks sorting, filtering
                    // and display.
                    columnsBuilder.AddComponentParameter(59, "Field", "VersionIndex");
                    columnsBuilder.AddComponentParameter(60, "Title", (string)_localizer["Version"]);
                    columnsBuilder.AddComponentParameter(61, "Width", "100px");
                    columnsBuilder.AddComponentParameter(62, "TextAlign", (Telerik.Blazor.ColumnTextAlign?)Telerik.Blazor.ColumnTextAlign.Right);
                    columnsBuilder.CloseComponent();
                    columnsBuilder.AddMarkupContent(63, "\r\n\r\n                    ");

                    columnsBuilder.OpenComponent<Telerik.Blazor.Components.GridColumn>(64);
                    columnsBuilder.AddComponentParameter(65, "Field", "Description");
                    columnsBuilder.AddComponentParameter(66, "Title", (string)_localizer["Description"]);
                    columnsBuilder.CloseComponent();
                    columnsBuilder.AddMarkupContent(67, "\r\n\r\n                    ");

                    columnsBuilder.OpenComponent<Telerik.Blazor.Components.GridColumn>(68);
                    columnsBuilder.AddComponentParameter(69, "Field", "ExecutionInterval");
                    columnsBuilder.AddComponentParameter(70, "Title", (string)_localizer["Execution interval"]);
                    columnsBuilder.CloseComponent();

                    // Quoting the dot and colon keeps them as literal characters; an unquoted
                    // colon would be replaced by the current culture's time separator.
                    string dateFormat = "{0:dd'.'MM'.'yy}";
                    string dateTimeFormat = "{0:dd'.'MM'.'yy HH':'mm}";

                    columnsBuilder.OpenComponent<Telerik.Blazor.Components.GridColumn>(71);
                    columnsBuilder.AddComponentParameter(72, "Field", "ValidFrom");
                    columnsBuilder.AddComponentParameter(73, "Title", (string)_localizer["Valid from"]);
                    columnsBuilder.AddComponentParameter(74, "DisplayFormat", dateFormat);
                    columnsBuilder.CloseComponent();
                    columnsBuilder.AddMarkupContent(75, "\r\n\r\n                    ");

                    columnsBuilder.OpenComponent<Telerik.Blazor.Components.GridColumn>(76);
                    columnsBuilder.AddComponentParameter(77, "Field", "ReleasedOn");
                    columnsBuilder.AddComponentParameter(78, "Title", (string)_localizer["Released on"]);
                    columnsBuilder.AddComponentParameter(79, "DisplayFormat", dateTimeFormat);
                    columnsBuilder.CloseComponent();
                    columnsBuilder.AddMarkupContent(80, "\r\n\r\n                    ");

                    columnsBuilder.OpenComponent<Telerik.Blazor.Components.GridColumn>(81);
                    columnsBuilder.AddComponentParameter(82, "Field", "ReleasedByName");
                    columnsBuilder.AddComponentParameter(83, "Title", (string)_localizer["Released by"]);
                    // Cell text comes from AggregatedData.ReleasedByName through this template,
                    // while the Field string names a property on the row itself.
                    columnsBuilder.AddAttribute(84, "Template", (RenderFragment<object>)(context => cellBuilder =>
                    {
                        var version = context as JournalVersionResponse;
                        cellBuilder.AddContent(85, version.AggregatedData.ReleasedByName);
                    }));
                    columnsBuilder.CloseComponent();

                    // The column appears if the user has either permission; each button inside is
                    // then shown or hidden again by its own AuthorizeView policy.
                    if (_userHasAccessToEditVersion || _userHasAccessToReleaseVersion)
                    {
                        columnsBuilder.OpenComponent<Telerik.Blazor.Components.GridColumn>(86);
                        columnsBuilder.AddComponentParameter(87, "Title", (string)_localizer["Action"]);
                        columnsBuilder.AddComponentParameter(88, "Width", "120px");
                        columnsBuilder.AddComponentParameter(89, "Filterable", false);
                        columnsBuilder.AddComponentParameter(90, "TextAlign", (Telerik.Blazor.ColumnTextAlign?)Telerik.Blazor.ColumnTextAlign.Center);
                        columnsBuilder.AddComponentParameter(91, "Groupable", false);
                        columnsBuilder.AddAttribute(92, "Template", (RenderFragment<object>)(context => cellBuilder =>
                        {
                            var version = context as JournalVersionResponse;

                            cellBuilder.OpenElement(93, "div");
                            cellBuilder.AddAttribute(94, "Class", "d-flex gap-2");

                            // Uses the Edit policy alone, so a user holding just the release
                            // permission sees the Action column without this button.
                            cellBuilder.OpenComponent<AuthorizeView>(95);
                            cellBuilder.AddComponentParameter(96, "Policy", "Permissions.Versions.Edit");
                            cellBuilder.AddAttribute(97, "ChildContent", (RenderFragment<AuthenticationState>)(EditVersionContext => authorizedBuilder =>
                            {
                                authorizedBuilder.OpenComponent<MudTooltip>(98);
                                // The tooltip string built by GetEditOrReleaseToolTipText is used
                                // as the localizer key, so each distinct message needs its own
                                // resource entry to be translated.
                                authorizedBuilder.AddComponentParameter(99, "Text", (string)_localizer[GetEditOrReleaseToolTipText(version)]);
                                authorizedBuilder.AddAttribute(100, "ChildContent", (RenderFragment)(tooltipBuilder =>
                                {
                                    tooltipBuilder.OpenComponent<MudIconButton>(101);
                                    tooltipBuilder.AddComponentParameter(102, "Icon", DrasalixIcons.Edit);
                                    // The callback carries no version data; the parent receives
                                    // only the signal that an edit was requested.
                                    tooltipBuilder.AddComponentParameter(103, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnEdit.InvokeAsync()));
                                    tooltipBuilder.AddComponentParameter(104, "Size", Size.Small);
                                    tooltipBuilder.AddComponentParameter(105, "Variant", Variant.Outlined);
                                    tooltipBuilder.AddComponentParameter(106, "Color", Color.Warning);
                                    // Disabled by the same rules that choose the tooltip text, so
                                    // the tooltip explains why the button is off.
                                    tooltipBuilder.AddComponentParameter(107, "Disabled", CheckEditOrReleaseVersionButtonShouldDisable(version));
                                    tooltipBuilder.CloseComponent();
                                }));
                                authorizedBuilder.CloseComponent();
                            }));
                            cellBuilder.CloseComponent();
                            cellBuilder.AddMarkupContent(108, "\r\n\r\n                                    ");

                            cellBuilder.OpenComponent<AuthorizeView>(109);
                            cellBuilder.AddComponentParameter(110, "Policy", "Permissions.Versions.Delete");
                            cellBuilder.AddAttribute(111, "ChildContent", (RenderFragment<AuthenticationState>)(DeleteVersionContext => authorizedBuilder =>
                            {
                                authorizedBuilder.OpenComponent<MudTooltip>(112);
                                // As with the edit tooltip, the text returned by
                                // GetDeleteToolTipText serves as the localizer key.
                                authorizedBuilder.AddComponentParameter(113, "Text", (string)_localizer[GetDeleteToolTipText(version)]);
                                authorizedBuilder.AddAttribute(114, "ChildContent", (RenderFragment)(tooltipBuilder =>
                                {
                                    tooltipBuilder.OpenComponent<MudIconButton>(115);
                                    tooltipBuilder.AddComponentParameter(116, "Icon", DrasalixIcons.Delete);
                                    // Like the edit button, this raises OnDelete with no version
                                    // attached.
                                    tooltipBuilder.AddComponentParameter(117, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnDelete.InvokeAsync()));
                                    tooltipBuilder.AddComponentParameter(118, "Size", Size.Small);
                                    tooltipBuilder.AddComponentParameter(119, "Variant", Variant.Outlined);
                                    tooltipBuilder.AddComponentParameter(120, "Color", Color.Error);
                                    // Depends on DelitableVersion, not on the release state the
                                    // edit button checks.
                                    tooltipBuilder.AddComponentParameter(121, "Disabled", CheckDeleteVersionButtonShouldDisable(version));
                                    tooltipBuilder.CloseComponent();
                                }));
                                authorizedBuilder.CloseComponent();
                            }));
                            cellBuilder.CloseComponent();

                            cellBuilder.CloseElement();
                        }));
                        columnsBuilder.CloseComponent();
                    }
                }));
                gridBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Permissions must be known before the first real render, since they decide whether the Action
    /// column is built at all.
    /// </summary>
    protected override async Task OnInitializedAsync()
        {
            // Runs the base class's initialization before this component's own setup.
            await base.OnInitializedAsync();

            try
            {
                // Reads the current user once; later permission changes are not seen until the
                // component is created again.
                var user = await _authenticationStateProvider.GetAuthenticationStateAsync();
                _userHasAccessToEditVersion = (user.User).HasPermission("Permissions.Versions.Edit");
                _userHasAccessToReleaseVersion = (user.User).HasPermission("Permissions.Versions.Release");
                
                // MaxBy on an empty list returns null here, leaving _lastVersion null; for
                // example, versions with indexes 1, 2 and 3 give the one with index 3.
                _lastVersion = JournalVersions.MaxBy(o => o.VersionIndex);
                // Must run after both permission flags are set, because the wording depends on
                // them.
                ConfigureEditOrReleaseButtonText();
            }
            finally
            {
                // Runs even when the steps above throw, so the grid is drawn with whatever state
                // was set.
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Checks run in order: a locked journal, or one with no active version, disables the add
        /// button before any Id comparison is made.
        /// </summary>
        private bool CheckJournalIsLockedOrDoesNotHaveActiveVersion(JournalResponse journal, JournalVersionResponse version)
        {
            if (journal.IsLocked)
            {
                return true;
            }

            if (!journal.AggregatedData.HasActiveVersion)
            {
                return true;
            }

            // Reached only for an unlocked journal with an active version; the button is enabled
            // just on the row whose Id equals ActiveVersionId.
            return journal.AggregatedData.ActiveVersionId != version.Id;
        }

        private string GetLinkToVersion(JournalVersionResponse context) => $"/journals/{Journal.Id}/versions/{context.Id}";

        /// <summary>
        /// Both permissions give "Edit or release", edit alone gives "Edit", and release alone
        /// leaves the initial "Edit" untouched.
        /// </summary>
        private void ConfigureEditOrReleaseButtonText()
        {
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
        /// Picks the first matching reason: a row that is not the last version gets the "Only ...
        /// of last version" text; a last version disabled for any other reason, such as a lock,
        /// gets the "Version has row" text; otherwise the plain button wording.
        /// </summary>
        private string GetEditOrReleaseToolTipText(JournalVersionResponse version)
        {
            if (version.Id != _lastVersion.Id)
            {
                return $"Only {_editOrReleaseButtonText} of last version is allowed";
            }
  
            if (CheckEditOrReleaseVersionButtonShouldDisable(version))
            {
                return $"Version has row and {_editOrReleaseButtonText} is not allowed.";
            }
            
            return _editOrReleaseButtonText;
        }

        /// <summary>
        /// Follows the same order as the edit tooltip, with the second message covering any other
        /// reason CheckDeleteVersionButtonShouldDisable gives.
        /// </summary>
        private string GetDeleteToolTipText(JournalVersionResponse version)
        {
            if (version.Id != _lastVersion.Id)
            {
                return $"Only delete of last version is allowed";
            }
  
            if (CheckDeleteVersionButtonShouldDisable(version))
            {
                return $"Version has row and delete is not allowed";
            }
            
            return "Delete";
        }

        /// <summary>
        /// Disabled if the journal is locked, no last version exists, the row is not the last
        /// version, or the row is released and not marked editable; for example, an unreleased last
        /// version of an unlocked journal stays enabled.
        /// </summary>
        private bool CheckEditOrReleaseVersionButtonShouldDisable(JournalVersionResponse version) =>
            Journal.IsLocked || 
            _lastVersion is null || 
            version.Id != _lastVersion.Id || 
            (version.ReleasedOn.HasValue && !version.EditableVersion);
        
        /// <summary>
        /// Same first three conditions as the edit check; the last one is DelitableVersion, so a
        /// released version can still be deleted when that flag is true.
        /// </summary>
        private bool CheckDeleteVersionButtonShouldDisable(JournalVersionResponse version) =>
            Journal.IsLocked || 
            _lastVersion is null || 
            version.Id != _lastVersion.Id ||
            !version.DelitableVersion;
        
        #region Paremeters
            
        [Inject]
        private JournalsManager _journalsManager { get; set; } = default!;

        /// <summary>
        /// Resources come from VersionsPage, so this table shares that page's keys for its labels
        /// and tooltips.
        /// </summary>
        [Inject] 
        private IStringLocalizer<VersionsPage> _localizer { get; set; } = default!;

        [Inject]
        private AuthenticationStateProvider _authenticationStateProvider { get; set; } = default!;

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

        /// <summary>
        /// Builds the add-row and journal-rows links used in the first column.
        /// </summary>
        [Inject]
        private ClientNavigationUrls _clientUrls { get; set; } = default!;

        [Inject]
        private IAppStateManager _appStateManager { get; set; } = default!;

        #endregion
    }
