/*
 * Shows a confirmation screen after email confirmation, built by hand in BuildRenderTree: a
 * heading, a thank-you note, a localized countdown line and a full-width "Sign in" button.
 * OnInitialized reads the username from the query string and starts a one-second
 * System.Timers.Timer. Each tick lowers the counter and re-renders through InvokeAsync. When the
 * counter is already zero, the timer is disabled and the page goes to the login URL for that
 * username. The button goes there at once, and Dispose releases the timer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Extensions;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Client.Services;
using MudBlazor;
using System.Timers;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account
{
    [Route("/account/EmailConfirmed")]
    [Layout(typeof(Layouts.AccountLayout))]
    public class EmailConfirmed : ComponentBase, IDisposable
    {
        [Inject] private IStringLocalizer<EmailConfirmed> _localizer { get; set; }
        [Inject] private NavigationHistory _navigationHistory { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private ISnackbar _snackbar { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
        [Inject] private ClientNavigationUrls _clientUrls { get; set; }
        [Inject] private IAppStateManager _appStateManager { get; set; }
        [Parameter] public string ReturnUrl { get; set; }
        private System.Timers.Timer _timer;
        /// <summary>
        /// Starting at 4, ticks at about 1–4 s show 3, 2, 1, 0, and the fifth tick (about 5 s)
        /// redirects.
        /// </summary>
        private int _redirectCounterInSecond = 4;
        private string _userName;

        /// <summary>
        /// Sequence numbers are fixed literals that rise in source order, which lets Blazor's
        /// diffing match elements across renders, so they must not be computed or reordered.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddAttribute(1, "Typo", Typo.h4);
            builder.AddAttribute(2, "GutterBottom", true);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
                content.AddContent(4, _localizer["Email Confirmed"].Value)));
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\r\n");

            builder.OpenComponent<MudText>(6);
            builder.AddAttribute(7, "Typo", Typo.body2);
            builder.AddAttribute(8, "Style", "text-align:justify");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
                content.AddContent(10, _localizer["Thank you for confirming your email."].Value)));
            builder.CloseComponent();
            builder.AddMarkupContent(11, "\r\n<br>\r\n");

            builder.OpenComponent<MudText>(12);
            builder.AddAttribute(13, "Typo", Typo.body2);
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(content =>
                content.AddContent(15, _localizer["The form will automatically redirect to the 'Sign in' page after {0} second", _redirectCounterInSecond].Value)));
            builder.CloseComponent();
            builder.AddMarkupContent(16, "\r\n\r\n");

            builder.OpenComponent<MudButton>(17);
            builder.AddAttribute(18, "Class", "mt-3");
            builder.AddAttribute(19, "Variant", Variant.Filled);
            builder.AddAttribute(20, "Color", Color.Primary);
            builder.AddAttribute(21, "Size", Size.Large);
            builder.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RedirectToLogin));
            builder.AddAttribute(23, "FullWidth", true);
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(buttonContent =>
            {
                buttonContent.OpenComponent<MudText>(25);
                buttonContent.AddAttribute(26, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(27, _localizer["Sign in"].Value)));
                buttonContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // The captured username is used only to build the login URL in RedirectToLogin.
            _navigationManager.TryGetQueryString<string>("username", out _userName);
            StartTimer();
        }

        private void RedirectToLogin()
        {
            _navigationManager.NavigateTo(_clientUrls.Login(_userName));
        }

        public void StartTimer()
        {
            _timer = new System.Timers.Timer();
            _timer.Interval = 1000;
            // Elapsed fires on a thread-pool thread, not on the renderer's synchronization
            // context.
            _timer.Elapsed += CountDownTimer;
            _timer.Enabled = true;
        }

        public void CountDownTimer(Object source, ElapsedEventArgs e)
        {
            if (_redirectCounterInSecond > 0)
            {
                _redirectCounterInSecond--;
            }
            else
            {
                // The timer is disabled before navigating so that later ticks don't trigger the
                // redirect again.
                _timer.Enabled = false;
                RedirectToLogin();
            }
            // InvokeAsync moves StateHasChanged onto the renderer's context, because calling it
            // straight from the timer thread throws.
            InvokeAsync(StateHasChanged);
        }

        public void Dispose()
        {
            // Disposing the timer stops further Elapsed callbacks from touching this component
            // after it leaves the page.
            _timer?.Dispose();
        }
    }
}
