/*
 * Renders a full-page error screen inside ErrorHandlingLayout for the exception passed in, and
 * reports that error through ErrorFeedbackManager. On initialization it gives this occurrence a
 * fresh identifier and turns the exception into an ExceptionNode tree, which both the details
 * table and the automatic report use. The UserBrowserInformation child component triggers the
 * automatic report by raising its callback with a prefilled request. The page stamps the
 * identifier and tree onto that request and shows the progress and outcome in a status line. A
 * message the user types is sent separately under the same identifier, so the two reports can be
 * matched.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Configuration;
using Prirovan.DigitalLabJournal.Client.Infrastructure.ErrorFeedback;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.Client.Shared.ErrorHandling.Components;
using Prirovan.DigitalLabJournal.Client.Shared.ErrorHandling.Layout;
using Prirovan.DigitalLabJournal.CrossCutting.Utilities;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.ErrorFeedback;

namespace Prirovan.DigitalLabJournal.Client.Shared.ErrorHandling;

public class ErrorHandlingPage : ComponentBase
{
    /// <summary>
    /// Error to display. It may be null, in which case the subtitle renders no message text.
    /// </summary>
    [Parameter]
    public Exception? Exception { get; set; }

    /// <summary>
    /// Tree form of Exception, built once in OnInitializedAsync. ExceptionContent shows it, and it
    /// is attached to the automatic report.
    /// </summary>
    private ExceptionNode? _exceptionNode;
    /// <summary>
    /// Generated once per page instance and sent with both the automatic report and the user
    /// report, which is what ties the user's message to the automatic one.
    /// </summary>
    private Guid _errorIdentifier;
    private ExceptionNode? _exceptionApiModel;
    private SendAutomaticErrorFeedbackApiRequest? _sendErrorFeedbackApiModel;
    private string _userIdentityInformation = null!;
    /// <summary>
    /// Status line text. Empty means no automatic report has started yet, and that is the condition
    /// that shows the spinner. Once a send starts it holds a localized message.
    /// </summary>
    private string? _automaticErrorFeedbackStatus = null!;
    /// <summary>
    /// Bound two-way to the message text field through Text and TextChanged.
    /// </summary>
    private string? _userFeedbackContent = null!;

    [Inject] private ExceptionTreeBuilder _treeBuilder { get; set; } = null!;
    [Inject] private IStringLocalizer<ErrorHandlingPage> _localizer { get; set; } = null!;
    [Inject] private ErrorFeedbackManager _errorFeedbackManager { get; set; } = null!;
    [Inject] private ClientAppConfiguration _appConfiguration { get; set; } = null!;
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = null!;


    [Inject] private ISnackbar _snackbar { get; set; } = null!;
    [Inject] private IDialogService _dialogService { get; set; } = null!;

    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = null!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = null!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = null!;

    /// <summary>
    /// The tree is built by hand. Each RenderFragment lambda gets its own builder and sequence
    /// numbering, so numbers restart at 0 inside every lambda. They must stay constant literals,
    /// because the renderer diffs frames by them; a reused or computed number would make it patch
    /// the wrong frames.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<LayoutView>(0);
        builder.AddAttribute(1, "Layout", typeof(ErrorHandlingLayout));
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<MudCard>(0);
            layout.AddAttribute(1, "Class", "mb-7");
            layout.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardHeader>(0);
                card.AddAttribute(1, "CardHeaderContent", (RenderFragment)(header =>
                {
                    header.OpenElement(0, "div");
                    header.AddAttribute(1, "Class", "d-flex align-center flex-column");

                    header.OpenComponent<MudIcon>(2);
                    header.AddAttribute(3, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><g><path d=\"M12,5.99L19.53,19H4.47L12,5.99 M12,2L1,21h22L12,2L12,2z\"/><polygon points=\"13,16 11,16 11,18 13,18\"/><polygon points=\"13,10 11,10 11,15 13,15\"/></g></g></g>");
                    header.AddAttribute(4, "Size", Size.Large);
                    header.AddAttribute(5, "Color", Color.Error);
                    header.AddAttribute(6, "Style", "font-size: 4rem;");
                    header.CloseComponent();

                    header.OpenComponent<MudText>(7);
                    header.AddAttribute(8, "Typo", Typo.h4);
                    header.AddAttribute(9, "Align", Align.Center);
                    header.AddAttribute(10, "Color", Color.Error);
                    header.AddAttribute(11, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(0, _localizer["Oops! Something went wrong"].Value)));
                    header.CloseComponent();

                    header.OpenComponent<MudText>(12);
                    header.AddAttribute(13, "Typo", Typo.subtitle1);
                    header.AddAttribute(14, "Align", Align.Center);
                    header.AddAttribute(15, "Color", Color.Error);
                    header.AddAttribute(16, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(0, Exception?.Message)));
                    header.CloseComponent();

                    header.OpenComponent<MudText>(17);
                    header.AddAttribute(18, "Class", "mt-4");
                    header.AddAttribute(19, "Align", Align.Center);
                    header.AddAttribute(20, "Typo", Typo.caption);
                    header.AddAttribute(21, "Style", "width: 60%");
                    header.AddAttribute(22, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(0, _localizer["We apologize for the inconvenience. Our team is working to fix the issue promptly. Please try the links below or try again later. Thank you for your patience and understanding."].Value)));
                    header.CloseComponent();

                    // The spinner appears only while the status is empty, that is, from the first
                    // render until SendAutomaticErrorFeedback sets the sending message. Sequences
                    // 23 to 27 are simply skipped when the branch is not taken, which the diff
                    // handles.
                    if (string.IsNullOrEmpty(_automaticErrorFeedbackStatus))
                    {
                        header.OpenComponent<MudProgressCircular>(23);
                        header.AddAttribute(24, "Class", "mt-6");
                        header.AddAttribute(25, "Color", Color.Default);
                        header.AddAttribute(26, "Indeterminate", true);
                        header.AddAttribute(27, "Size", Size.Small);
                        header.CloseComponent();
                    }

                    // Renders the current status. Before any send the status is empty, so this
                    // produces no visible text then.
                    header.OpenComponent<MudText>(28);
                    header.AddAttribute(29, "Align", Align.Center);
                    header.AddAttribute(30, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(0, _automaticErrorFeedbackStatus)));
                    header.CloseComponent();

                    header.CloseElement();
                }));
                card.CloseComponent();

                card.OpenComponent<MudCardContent>(2);
                card.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(0, "div");
                    content.AddAttribute(1, "class", "d-flex align-center");

                    content.OpenComponent<MudSpacer>(2);
                    content.CloseComponent();

                    content.OpenComponent<MudButton>(3);
                    content.AddAttribute(4, "Class", "mr-7");
                    content.AddAttribute(5, "Variant", Variant.Outlined);
                    content.AddAttribute(6, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17.65 6.35C16.2 4.9 14.21 4 12 4c-4.42 0-7.99 3.58-7.99 8s3.57 8 7.99 8c3.73 0 6.84-2.55 7.73-6h-2.08c-.82 2.33-3.04 4-5.65 4-3.31 0-6-2.69-6-6s2.69-6 6-6c1.66 0 3.14.69 4.22 1.78L13 11h7V4l-2.35 2.35z\"/>");
                    // Recover reloads the current address from the server rather than
                    // re-rendering, which discards the failed in-memory state of the app.
                    content.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Recover));
                    content.AddAttribute(8, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(0, _localizer["Refresh page"].Value)));
                    content.CloseComponent();

                    content.OpenComponent<MudButton>(9);
                    content.AddAttribute(10, "Variant", Variant.Outlined);
                    content.AddAttribute(11, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>");
                    // forceLoad true makes this a full browser load of the root, not a client-side
                    // route change.
                    content.AddAttribute(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _navigationManager.NavigateTo("/", true)));
                    content.AddAttribute(13, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(0, _localizer["Go back to Homepage"].Value)));
                    content.CloseComponent();

                    content.OpenComponent<MudSpacer>(14);
                    content.CloseComponent();

                    content.CloseElement();
                }));
                card.CloseComponent();

                card.OpenComponent<MudCardActions>(4);
                card.AddAttribute(5, "ChildContent", (RenderFragment)(actions =>
                {
                    actions.OpenComponent<MudText>(0);
                    actions.AddAttribute(1, "class", "ml-2");
                    actions.AddAttribute(2, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(0, _localizer["Or Email us at {0} and let us know what you were doing when this error occurred", _appConfiguration.SupportContactEmail].Value)));
                    actions.CloseComponent();
                }));
                card.CloseComponent();

                card.OpenElement(6, "div");
                card.AddAttribute(7, "class", "ml-4 mr-4 mb-2 d-flex flex-column");

                card.OpenComponent<MudTextField<string>>(8);
                card.AddAttribute(9, "Class", "");
                card.AddAttribute(10, "Label", _localizer["Your Message"].Value);
                card.AddAttribute(11, "Variant", Variant.Outlined);
                card.AddAttribute(12, "Lines", 4);
                card.AddAttribute(13, "AutoGrow", true);
                card.AddAttribute(14, "MaxLines", 15);
                // Caps the message at 1500 characters before it can reach SendUserErrorFeedback.
                card.AddAttribute(15, "MaxLength", 1500);
                card.AddAttribute(16, "Text", _userFeedbackContent);
                // Creating the callback with this as receiver makes the component re-render after
                // each change, keeping _userFeedbackContent and the field in step.
                card.AddAttribute(17, "TextChanged", EventCallback.Factory.Create<string>(this, value => { _userFeedbackContent = value; }));
                card.CloseComponent();

                card.OpenElement(18, "div");
                card.AddAttribute(19, "class", "d-flex flex-row-reverse mt-2");

                card.OpenComponent<MudButton>(20);
                card.AddAttribute(21, "Variant", Variant.Outlined);
                card.AddAttribute(22, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M2.01 21L23 12 2.01 3 2 10l15 2-15 2z\"/>");
                // The button has no disabled state. An empty message is filtered out inside
                // SendUserErrorFeedback instead.
                card.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SendUserErrorFeedback));
                card.AddAttribute(24, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Send")));
                card.CloseComponent();

                card.CloseElement();
                card.CloseElement();

                card.OpenComponent<MudExpansionPanels>(25);
                card.AddAttribute(26, "Class", "mt-3");
                card.AddAttribute(27, "ChildContent", (RenderFragment)(panels =>
                {
                    panels.OpenComponent<MudExpansionPanel>(0);
                    panels.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
                    {
                        title.OpenElement(0, "div");
                        title.AddAttribute(1, "class", "d-flex");

                        title.OpenComponent<MudIcon>(2);
                        title.AddAttribute(3, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M8 16h8v2H8zm0-4h8v2H8zm6-10H6c-1.1 0-2 .9-2 2v16c0 1.1.89 2 1.99 2H18c1.1 0 2-.9 2-2V8l-6-6zm4 18H6V4h7v5h5v11z\"/>");
                        title.AddAttribute(4, "class", "mr-3");
                        title.CloseComponent();

                        title.OpenComponent<MudText>(5);
                        title.AddAttribute(6, "ChildContent", (RenderFragment)(text =>
                        {
                            text.OpenElement(0, "strong");
                            text.AddContent(1, _localizer["More Information:"].Value);
                            text.CloseElement();
                        }));
                        title.CloseComponent();

                        title.CloseElement();
                    }));
                    panels.AddAttribute(2, "ChildContent", (RenderFragment)(panel =>
                    {
                        panel.OpenElement(0, "div");

                        panel.OpenComponent<MudSimpleTable>(1);
                        panel.AddAttribute(2, "Dense", true);
                        panel.AddAttribute(3, "ChildContent", (RenderFragment)(table =>
                        {
                            table.OpenElement(0, "tbody");

                            table.OpenComponent<ExceptionContent>(1);
                            // Passes the node built in OnInitializedAsync. Later renders reuse it
                            // and do not rebuild it.
                            table.AddAttribute(2, "ExceptionNode", _exceptionNode);
                            table.CloseComponent();

                            table.OpenComponent<UserBrowserInformation>(3);
                            // In this page the automatic report is started only from here. It is
                            // sent each time UserBrowserInformation raises this callback with its
                            // request, not when the page initializes.
                            table.AddAttribute(4, "BrowserInformationChanged", EventCallback.Factory.Create<SendAutomaticErrorFeedbackApiRequest>(this, UserBrowserInformationChanged));
                            table.CloseComponent();

                            table.CloseElement();
                        }));
                        panel.CloseComponent();

                        panel.CloseElement();
                    }));
                    panels.CloseComponent();
                }));
                card.CloseComponent();
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Full reload of the same URI. forceLoad true bypasses the client router, so the app starts
    /// again from scratch.
    /// </summary>
    private void Recover() => _navigationManager.NavigateTo(_navigationManager.Uri, true);

    protected override async Task OnInitializedAsync()
    {
        // Both strings start empty. SendUserErrorFeedback ignores an empty message, and an empty
        // status shows the spinner.
        _userFeedbackContent = string.Empty;
        _automaticErrorFeedbackStatus = string.Empty;

        // A new identifier for each instance of this page, so each displayed error gets its own.
        _errorIdentifier = Guid.NewGuid();
        // Built before any await, so the exception table already has its node on the first render.
        _exceptionNode = _treeBuilder.Create(Exception);

        await SetUserIdentityInformation();
    }

    private async Task SetUserIdentityInformation()
    {
        _userIdentityInformation = string.Empty;
    }

    /// <summary>
    /// Forwards the browser-details request unchanged to the automatic send.
    /// </summary>
    private async Task UserBrowserInformationChanged(SendAutomaticErrorFeedbackApiRequest sendAutomaticErrorFeedbackApiModel) =>
        await SendAutomaticErrorFeedback(sendAutomaticErrorFeedbackApiModel);


    private async Task SendUserErrorFeedback()
    {
        // With a null or empty message, nothing is sent and nothing is shown to the user.
        if (string.IsNullOrEmpty(_userFeedbackContent))
        {
            return;
        }

        // Sends only the shared identifier and the typed text. The exception details travel in the
        // automatic report instead.
        await _errorFeedbackManager.SendUserFeedbackAsync(new SendUserErrorFeedbackApiRequest(
                _errorIdentifier,
                _userFeedbackContent
            )
        );
    }

    /// <summary>
    /// Because this runs through an EventCallback, Blazor re-renders once after the synchronous
    /// part, which shows the sending message, and again after the request completes.
    /// </summary>
    private async Task SendAutomaticErrorFeedback(SendAutomaticErrorFeedbackApiRequest automaticErrorFeedbackApiModel)
    {
        // Set first so the status is non-empty before the await. This hides the spinner and shows
        // the sending message while the request is in flight.
        InitializeFeedbackState();

        // Writes the identifier and the tree onto the caller's request object, overwriting
        // whatever it held. The receiving side can then match it with any later user message.
        automaticErrorFeedbackApiModel.ErrorIdentifier = _errorIdentifier;
        automaticErrorFeedbackApiModel.ExceptionNode = _exceptionNode;

        // The manager's bool picks the final message: true gives the sent text, false gives the
        // failed text.
        SetFeedbackState(await _errorFeedbackManager.SendAutomaticFeedbackAsync(automaticErrorFeedbackApiModel));
    }

    private void InitializeFeedbackState()
    {
        // The LocalizedString returned by the localizer converts implicitly to string here.
        _automaticErrorFeedbackStatus = _localizer["Please do not close the page, we are sending error feedback..."];
    }

    private void SetFeedbackState(bool feedbackResponse)
    {
        if (feedbackResponse)
        {
            _automaticErrorFeedbackStatus = _localizer["Error feedback sent"];
        }
        else
        {
            _automaticErrorFeedbackStatus = _localizer["Error feedback failed!"];
        }

        // Requests a re-render so the final status replaces the sending message in the header.
        StateHasChanged();
    }
}
