/*
 * Page routed at /pages/error/403 that tells the user they cannot access the page and offers a way
 * back to the start page. BuildRenderTree lays out a small, centered MudContainer holding a fixed
 * SVG illustration, a localized message and a full-width button. Text is fetched from the injected
 * string localizer on each render. The button's click callback calls RedirectToHome, which asks
 * NavigationManager for a client-side navigation to the application's base address.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Shared
{
    [Route("/pages/error/403")]
    public class _403 : ComponentBase
    {
        /// <summary>
        /// This raw SVG markup is inserted verbatim through AddMarkupContent and is not
        /// HTML-encoded, so any edit must remain well-formed markup.
        /// </summary>
        private const string LockIllustration =
            "<div class=\"d-flex flex-column align-center\"><svg viewBox=\"0 0 24 24\" aria-hidden=\"true\" width=\"100%\" height=\"100%\" style=\"max-height: 300.84px; max-width: 550px;\" role=\"img\"><g fill=\"none\"><path d=\"M0 0h24v24H0V0z\"></path>\r\n"
            + "                <path d=\"M0 0h24v24H0V0z\" opacity=\".87\"></path></g>\r\n"
            + "            <path d=\"M6 20h12V10H6v10zm6-7c1.1 0 2 .9 2 2s-.9 2-2 2-2-.9-2-2 .9-2 2-2z\" style=\"fill: #594ae2\" opacity=\".3\"></path>\r\n"
            + "            <path d=\"M18 8h-1V6c0-2.76-2.24-5-5-5S7 3.24 7 6v2H6c-1.1 0-2 .9-2 2v10c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V10c0-1.1-.9-2-2-2zM9 6c0-1.66 1.34-3 3-3s3 1.34 3 3v2H9V6zm9 14H6V10h12v10zm-6-3c1.1 0 2-.9 2-2s-.9-2-2-2-2 .9-2 2 .9 2 2 2z\" style=\"fill: #7467ef\"></path></svg></div>\r\n"
            + "    ";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudContainer>(0);
            builder.AddComponentParameter(1, "Class", "mt-4");
            builder.AddComponentParameter(2, "MaxWidth", MaxWidth.Small);
            // The container's content is a delegate that MudContainer renders itself. Sequence
            // numbers inside it continue from the outer ones and must stay constant across renders
            // so diffing can match frames.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(container =>
            {
                container.AddMarkupContent(4, LockIllustration);

                container.OpenComponent<MudText>(5);
                container.AddComponentParameter(6, "Typo", Typo.h5);
                container.AddComponentParameter(7, "Class", "my-4");
                container.AddComponentParameter(8, "Align", Align.Center);
                container.AddAttribute(9, "ChildContent", (RenderFragment)(message =>
                {
                    // AddContent HTML-encodes the localized string, while the trailing period and
                    // whitespace are added right after it as raw markup.
                    message.AddContent(10, _localizer["You are not authorized to access this page"].Value);
                    message.AddMarkupContent(11, ".\r\n    ");
                }));
                container.CloseComponent();
                container.AddMarkupContent(12, "\r\n    ");

                container.OpenComponent<MudButton>(13);
                container.AddComponentParameter(14, "Variant", Variant.Filled);
                container.AddComponentParameter(15, "FullWidth", true);
                container.AddComponentParameter(16, "Color", Color.Primary);
                // Binding the callback with this as receiver makes the page re-render after the
                // handler runs.
                container.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RedirectToHome));
                container.AddAttribute(18, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MudIcon>(19);
                    button.AddComponentParameter(20, "Icon", DrasalixIcons.Home);
                    button.CloseComponent();
                    button.AddMarkupContent(21, "\r\n        ");
                    button.OpenComponent<MudText>(22);
                    button.AddComponentParameter(23, "Align", Align.Center);
                    button.AddComponentParameter(24, "Class", "ml-1");
                    // The label is looked up through the localizer on every render, so a culture
                    // change shows up on the next render.
                    button.AddAttribute(25, "ChildContent", (RenderFragment)(label => label.AddContent(26, _localizer["Go to home"].Value)));
                    button.CloseComponent();
                }));
                container.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RedirectToHome()
        {
            // An empty URI resolves against the base address, giving the app root. forceLoad false
            // keeps routing inside the running app without a page reload, and replace false pushes
            // a new history entry so Back returns to this page.
            _navigationManager.NavigateTo(string.Empty, false, false);
        }

        [Inject]
        private Microsoft.Extensions.Localization.IStringLocalizer<_403> _localizer { get; set; }

        [Inject]
        private NavigationHistory _navigationHistory { get; set; }

        [Inject]
        private NavigationManager _navigationManager { get; set; }

        [Inject]
        private ISnackbar _snackbar { get; set; }

        [Inject]
        private IDialogService _dialogService { get; set; }

        [Inject]
        private Prirovan.DigitalLabJournal.Client.Contracts.Services.IBreadcrumbService _breadcrumbService { get; set; }

        [Inject]
        private Prirovan.DigitalLabJournal.Client.Helpers.ClientNavigationUrls _clientUrls { get; set; }

        [Inject]
        private Prirovan.DigitalLabJournal.Client.Contracts.Managers.IAppStateManager _appStateManager { get; set; }
    }
}
