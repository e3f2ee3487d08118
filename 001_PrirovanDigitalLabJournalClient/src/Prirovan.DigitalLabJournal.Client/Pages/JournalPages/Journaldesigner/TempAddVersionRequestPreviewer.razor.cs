/*
 * Renders the values of the bound AddJournalVersionApiRequest inside a MudPaper for inspection.
 * The heading comes first, then one labelled text line for each of five scalar fields. After those
 * comes one line per column showing its SortOrder and Name, each followed by a horizontal rule.
 * The component only reads the request and writes nothing back.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner;

/// <summary>
/// Something that can be easily used to debug variables to be posted to the backend.
/// Should contain input all variables, separated by some type of sorting and &lt;hr&gt;
/// </summary>
public class TempAddVersionRequestPreviewer : ComponentBase
{
    /// <summary>
    /// Must be non-null with a non-null Columns list before the first render, because
    /// BuildRenderTree dereferences both without checks.
    /// </summary>
    [Parameter]
    public AddJournalVersionApiRequest AddJournalVersionApiRequest { get; set; }
    
    [Parameter]
    public EventCallback<AddJournalVersionApiRequest> AddJournalVersionApiRequestChanged { get; set; }

    [Inject] private NavigationHistory _navigationHistory { get; set; }
    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private ISnackbar _snackbar { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject] private ClientNavigationUrls _clientUrls { get; set; }
    [Inject] private IAppStateManager _appStateManager { get; set; }

    /// <summary>
    /// Each sequence number is a fixed literal, so the renderer can match frames between renders.
    /// The "\r\n" markup frames reproduce whitespace text between elements.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "my-4 pa-4");
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudText>(3);
            paper.AddComponentParameter(4, "Typo", Typo.h4);
            paper.AddComponentParameter(5, "ChildContent", (RenderFragment)(text => text.AddContent(6, "Values")));
            paper.CloseComponent();
            paper.AddMarkupContent(7, "\r\n    ");

            paper.OpenComponent<MudText>(8);
            paper.AddComponentParameter(9, "ChildContent", (RenderFragment)(text =>
            {
                // The label is added as raw markup, while the value goes through AddContent, which
                // writes its string form as encoded text.
                text.AddMarkupContent(10, "\r\n        JounralId: ");
                text.AddContent(11, AddJournalVersionApiRequest.JournalId);
            }));
            paper.CloseComponent();
            paper.AddMarkupContent(12, "\r\n    ");

            paper.OpenComponent<MudText>(13);
            paper.AddComponentParameter(14, "ChildContent", (RenderFragment)(text =>
            {
                text.AddMarkupContent(15, "\r\n        Description: ");
                text.AddContent(16, AddJournalVersionApiRequest.Description);
            }));
            paper.CloseComponent();
            paper.AddMarkupContent(17, "\r\n    ");

            paper.OpenComponent<MudText>(18);
            paper.AddComponentParameter(19, "ChildContent", (RenderFragment)(text =>
            {
                text.AddMarkupContent(20, "\r\n        ValidFrom:");
                // The value is shown through its default string conversion, so the format depends
                // on the current culture for culture-sensitive types.
                text.AddContent(21, AddJournalVersionApiRequest.ValidFrom);
            }));
            paper.CloseComponent();
            paper.AddMarkupContent(22, "\r\n    ");

            paper.OpenComponent<MudText>(23);
            paper.AddComponentParameter(24, "ChildContent", (RenderFragment)(text =>
            {
                text.AddMarkupContent(25, "\r\n        PreIntervalNotificationInDays: ");
                text.AddContent(26, AddJournalVersionApiRequest.PreIntervalNotificationInDays);
            }));
            paper.CloseComponent();
            paper.AddMarkupContent(27, "\r\n    ");

            paper.OpenComponent<MudText>(28);
            paper.AddComponentParameter(29, "ChildContent", (RenderFragment)(text =>
            {
                text.AddMarkupContent(30, "\r\n        RedirectAfterAddRow: ");
                text.AddContent(31, AddJournalVersionApiRequest.RedirectAfterAddRow);
            }));
            paper.CloseComponent();
            paper.AddMarkupContent(32, "\r\n\r\n    ");

            paper.OpenComponent<MudText>(33);
            paper.AddComponentParameter(34, "ChildContent", (RenderFragment)(text =>
            {
                // The br tag inside this markup starts the column list on a new line below the
                // "Columns:" label.
                text.AddMarkupContent(35, "\r\n        Columns:\r\n        <br>");
                // An empty Columns list renders only the label. The order shown is the list order,
                // not the SortOrder value.
                foreach (var column in AddJournalVersionApiRequest.Columns)
                {
                    // Sequence numbers 36 to 41 repeat on every iteration, which is the expected
                    // pattern for frames emitted inside a loop.
                    text.OpenComponent<MudText>(36);
                    text.AddComponentParameter(37, "ChildContent", (RenderFragment)(columnText =>
                    {
                        columnText.AddContent(38, " SortOrder: ");
                        columnText.AddContent(39, column.SortOrder);
                        columnText.AddContent(40, " - Name: ");
                        columnText.AddContent(41, column.Name);
                    }));
                    text.CloseComponent();
                    // The rule follows every column, including the last one, so two columns
                    // produce two rules.
                    text.AddMarkupContent(42, "\r\n            <hr>");
                }
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
