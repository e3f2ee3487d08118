/*
 * Shows a MudBlazor dialog that previews journal rows for one journal version, with a single Close
 * button. At each render it picks SmallRowsTable or PreviewRowsTable from the app state manager's
 * small-screen flag. It subscribes to that flag's change event at initialization so the dialog
 * re-renders when the screen size changes, and unsubscribes in Dispose. Callers open it through
 * the static Create methods, which pack the localizer, version and rows into dialog parameters and
 * await the dialog result as a bool.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Tablegenerator.Components
{
    public partial class PreviewRowsTableDialog : ComponentBase, IDisposable
    {
        [Inject] private NavigationHistory _navigationHistory { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private ISnackbar _snackbar { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
        [Inject] private ClientNavigationUrls _clientUrls { get; set; }
        /// <summary>
        /// Shared app state supplying IsSmallScreen and the IsSmallScreenChanged event this dialog
        /// listens to.
        /// </summary>
        [Inject] private IAppStateManager _appStateManager { get; set; }
        /// <summary>
        /// Cascaded by the hosting MudBlazor dialog; OnCloseClick needs it to end the dialog.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
        [Parameter]
        public Microsoft.Extensions.Localization.IStringLocalizer Localizer { get; set; }
        /// <summary>
        /// Defaults to an empty list, so the tables still receive a non-null list if no rows are
        /// passed.
        /// </summary>
        [Parameter] public List<JournalRowResponse> JournalRows { get; set; } = new();
        [Parameter] public JournalVersionResponse JournalVersion { get; set; }
        bool _isSmallScreen;

        /// <summary>
        /// The render tree is built by hand with fixed sequence numbers so Blazor's diffing can
        /// match frames between renders. The two table branches use different numbers (12–16 and
        /// 17–19), so switching screen size swaps one table component for the other instead of
        /// reusing it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.Element);
            builder.AddComponentParameter(2, "Gutters", false);
            builder.AddAttribute(3, "TitleContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.OpenComponent<MudText>(4);
                titleBuilder.AddComponentParameter(5, "Typo", Typo.h5);
                titleBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(7, (string)Localizer["Added entries"]);
                }));
                titleBuilder.CloseComponent();
            }));
            builder.AddAttribute(8, "DialogContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<MudContainer>(9);
                contentBuilder.AddComponentParameter(10, "MaxWidth", MaxWidth.ExtraLarge);
                contentBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(containerBuilder =>
                {
                    // Read live on every render rather than cached, so the re-render triggered by
                    // OnIsSmallScreenChanged picks up the new value.
                    if (_appStateManager.IsSmallScreen)
                    {
                        containerBuilder.OpenComponent<SmallRowsTable>(12);
                        containerBuilder.AddComponentParameter(13, "JournalVersion", JournalVersion);
                        containerBuilder.AddComponentParameter(14, "JournalRows", JournalRows);
                        // The compact table is shown without its action column and pager, unlike
                        // the wide-table branch, which passes only the version and rows.
                        containerBuilder.AddComponentParameter(15, "ShowActionColumn", false);
                        containerBuilder.AddComponentParameter(16, "ShowPager", false);
                        containerBuilder.CloseComponent();
                    }
                    else
                    {
                        containerBuilder.OpenComponent<PreviewRowsTable>(17);
                        containerBuilder.AddComponentParameter(18, "JournalVersion", JournalVersion);
                        containerBuilder.AddComponentParameter(19, "JournalRows", JournalRows);
                        containerBuilder.CloseComponent();
                    }

                    containerBuilder.OpenComponent<MudButton>(20);
                    containerBuilder.AddComponentParameter(21, "Variant", Variant.Filled);
                    containerBuilder.AddComponentParameter(22, "ButtonType", ButtonType.Button);
                    containerBuilder.AddComponentParameter(23, "FullWidth", true);
                    containerBuilder.AddComponentParameter(24, "Color", Color.Default);
                    containerBuilder.AddComponentParameter(25, "Class", "mt-4");
                    // Creating the callback with this as receiver makes Blazor re-render this
                    // component after the click is handled.
                    containerBuilder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseClick));
                    containerBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.OpenComponent<MudIcon>(28);
                        buttonBuilder.AddComponentParameter(29, "Icon", DrasalixIcons.Close);
                        buttonBuilder.CloseComponent();
                        buttonBuilder.AddMarkupContent(30, "\r\n                ");
                        buttonBuilder.OpenComponent<MudText>(31);
                        buttonBuilder.AddAttribute(32, "ChildContent", (RenderFragment)(textBuilder =>
                        {
                            textBuilder.AddContent(33, (string)Localizer["Close"]);
                        }));
                        buttonBuilder.CloseComponent();
                    }));
                    containerBuilder.CloseComponent();
                }));
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // This subscription must stay paired with the unsubscription in Dispose; otherwise the
            // manager would keep the dialog alive and call StateHasChanged on it after it is
            // removed.
            _appStateManager.IsSmallScreenChanged += OnIsSmallScreenChanged;
        }

        /// <summary>
        /// Only forces a re-render, so the IsSmallScreen branch in BuildRenderTree is evaluated
        /// again.
        /// </summary>
        private void OnIsSmallScreenChanged(object? obj, EventArgs nav)
        {
            StateHasChanged();
        }

        public void Dispose()
        {
            _appStateManager.IsSmallScreenChanged -= OnIsSmallScreenChanged;
        }

        private void OnCloseClick()
        {
            // Cancelling sets the result's Canceled flag, so Create returns false when the dialog
            // is closed with this button.
            MudDialog.Cancel();
        }


        /// <summary>
        /// Overload that uses the dialog service's default options and otherwise behaves like the
        /// overload below.
        /// </summary>
        public static async Task<bool> Create(IDialogService dialogService, IStringLocalizer localizer, JournalVersionResponse journalVersionResponse, List<JournalRowResponse> journalRows)
        {
            DialogOptions defaultDialogOption = dialogService.GetDefaultDialogOption();
            return await Create(dialogService, localizer, journalVersionResponse, journalRows, defaultDialogOption);
        }
        public static async Task<bool> Create(IDialogService dialogService, IStringLocalizer localizer, JournalVersionResponse journalVersionResponse, List<JournalRowResponse> journalRows, DialogOptions dialogOptions)
        {
            var parameters = GetDialogParameter(localizer, journalVersionResponse, journalRows);
            // The title is empty because the dialog renders its own TitleContent.
            var dialog = await dialogService.ShowAsync<PreviewRowsTableDialog>(string.Empty, parameters, dialogOptions);
            var result = await dialog.Result;

            // True only when the dialog was not cancelled and Data holds the boolean true; a null
            // Data gives false, and a non-bool Data would make the cast throw.
            return !result.Canceled && result.Data is not null && (bool)result.Data;

        }

        /// <summary>
        /// The lambdas tie each value to the matching parameter property, so a renamed property
        /// becomes a compile error here rather than a silently dropped parameter.
        /// </summary>
        private static DialogParameters<PreviewRowsTableDialog> GetDialogParameter(IStringLocalizer localizer, JournalVersionResponse journalVersionResponse, List<JournalRowResponse> journalRows)
        {
            return new DialogParameters<PreviewRowsTableDialog>()
            {
                { x => x.JournalVersion, journalVersionResponse},
                { x => x.JournalRows, journalRows},
                { x => x.Localizer, localizer}

            };
        }
    }
}
