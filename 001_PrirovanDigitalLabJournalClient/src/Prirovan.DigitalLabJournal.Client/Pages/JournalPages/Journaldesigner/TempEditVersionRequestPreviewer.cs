/*
 * Renders a read-only summary of an EditJournalVersionApiRequest inside a MudPaper. It shows a
 * heading, then one labelled line each for JournalId, VersionId, Description, ValidFrom,
 * PreIntervalNotificationInDays and RedirectAfterAddRow. After those comes a Columns section with
 * one line per column giving its SortOrder and Name, each followed by a horizontal rule. Nothing
 * here modifies the request: rendering only reads the parameter the parent supplies.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting.Constants;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner;

public class TempEditVersionRequestPreviewer : ComponentBase
{
    [Inject] private NavigationHistory _navigationHistory { get; set; }

    [Inject] private NavigationManager _navigationManager { get; set; }

    [Inject] private ISnackbar _snackbar { get; set; }

    [Inject] private IDialogService _dialogService { get; set; }

    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }

    [Inject] private ClientNavigationUrls _clientUrls { get; set; }

    [Inject] private IAppStateManager _appStateManager { get; set; }

    /// <summary>
    /// Must be non-null whenever the component renders, since every line dereferences it. Its
    /// Columns must also be non-null, because the loop below enumerates it.
    /// </summary>
    [Parameter] public EditJournalVersionApiRequest EditJournalVersionApiRequest { get; set; }
    
    /// <summary>
    /// The Changed counterpart lets a parent bind EditJournalVersionApiRequest two-way. Nothing in
    /// this component raises it.
    /// </summary>
    [Parameter] public EventCallback<EditJournalVersionApiRequest> EditJournalVersionApiRequestChanged { get; set; }


    /// <summary>
    /// Label text is added with AddMarkupContent and rendered as raw markup. Request values are
    /// added with AddContent, which renders them as encoded text, so a value containing HTML
    /// appears literally.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudPaper>(0);
        __builder.AddAttribute(1, "Class", "my-4 mx-6 pa-4");
        __builder.AddAttribute(2, "ChildContent", (RenderFragment)((__builder2) => {
            __builder2.OpenComponent<MudText>(3);
            __builder2.AddAttribute(4, "Typo", global::MudBlazor.Typo.h4);
            __builder2.AddAttribute(5, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.AddContent(6, "Values");
            }
            ));
            __builder2.CloseComponent();
            // The whitespace markup between the MudText blocks only separates them in the output.
            // It carries no content.
            __builder2.AddMarkupContent(7, "\r\n    ");
            __builder2.OpenComponent<MudText>(8);
            __builder2.AddAttribute(9, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.AddMarkupContent(10, "\r\n        JounralId: ");
                // AddContent writes the value's text form. A null value, such as a missing
                // Description, renders as nothing after its label.
                __builder3.AddContent(11, EditJournalVersionApiRequest.JournalId);
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(12, "\r\n    ");
            __builder2.OpenComponent<MudText>(13);
            __builder2.AddAttribute(14, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.AddMarkupContent(15, "\r\n        VersionId: ");
                __builder3.AddContent(16, EditJournalVersionApiRequest.VersionId);
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(17, "\r\n    ");
            __builder2.OpenComponent<MudText>(18);
            __builder2.AddAttribute(19, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.AddMarkupContent(20, "\r\n        Description: ");
                __builder3.AddContent(21, EditJournalVersionApiRequest.Description);
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(22, "\r\n    ");
            __builder2.OpenComponent<MudText>(23);
            __builder2.AddAttribute(24, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.AddMarkupContent(25, "\r\n        ValidFrom:");
                __builder3.AddContent(26, EditJournalVersionApiRequest.ValidFrom);
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(27, "\r\n    ");
            __builder2.OpenComponent<MudText>(28);
            __builder2.AddAttribute(29, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.AddMarkupContent(30, "\r\n        PreIntervalNotificationInDays: ");
                __builder3.AddContent(31, EditJournalVersionApiRequest.PreIntervalNotificationInDays);
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(32, "\r\n    ");
            __builder2.OpenComponent<MudText>(33);
            __builder2.AddAttribute(34, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.AddMarkupContent(35, "\r\n        RedirectAfterAddRow: ");
                __builder3.AddContent(36, EditJournalVersionApiRequest.RedirectAfterAddRow);
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(37, "\r\n\r\n    ");
            __builder2.OpenComponent<MudText>(38);
            __builder2.AddAttribute(39, "ChildContent", (RenderFragment)((__builder3) => {
                // The <br> is raw markup, so it puts a line break between the Columns label and
                // the first column line.
                __builder3.AddMarkupContent(40, "\r\n        Columns:\r\n        <br>");
                // Columns are listed in the collection's own order, not sorted by SortOrder. An
                // empty collection leaves only the Columns label and its line break.
                foreach (var column in EditJournalVersionApiRequest.Columns)
                {
                    __builder3.OpenComponent<MudText>(41);
                    __builder3.AddAttribute(42, "ChildContent", (RenderFragment)((__builder4) => {
                        // The line is built from four pieces. For example, SortOrder 2 and Name
                        // "pH" render as " SortOrder: 2 - Name: pH".
                        __builder4.AddContent(43, " SortOrder: ");
                        __builder4.AddContent(44, column.SortOrder);
                        __builder4.AddContent(45, " - Name: ");
                        __builder4.AddContent(46, column.Name);
                    }
                    ));
                    __builder3.CloseComponent();
                    // The rule follows every column, including the last, so the list always ends
                    // with a horizontal line.
                    __builder3.AddMarkupContent(47, "\r\n            <hr>");
                }
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}
