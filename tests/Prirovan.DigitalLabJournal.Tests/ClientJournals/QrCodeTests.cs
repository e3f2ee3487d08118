/*
 * The tests run in a ClientContext without a server, since neither the dialogs nor the scan page
 * call the API here. Dialogs open through the real IDialogService into a rendered
 * MudDialogProvider, and each TelerikQRCode's Value is read straight from the component instance.
 * The scan test types into the page's form and checks either the error text or the
 * NavigationManager's URI.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Groups;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.QrCode;
using Prirovan.DigitalLabJournal.Tests.ClientLogIn;
using Telerik.Blazor.Components;

namespace Prirovan.DigitalLabJournal.Tests.ClientJournals;

// The QR codes that lead to a journal's entry form or a group's journals, and the scan page that follows them.
public sealed class QrCodeTests
{
    [Fact]
    public async Task Qr_dialogs_encode_the_journals_entry_form_and_the_groups_journal_list()
    {
        await using var client = new ClientContext();
        client.Render<MudPopoverProvider>();
        var dialogs = client.Render<MudDialogProvider>();
        var dialogService = client.Services.GetRequiredService<IDialogService>();
        var journal = new JournalResponse { Id = Guid.NewGuid(), Name = "Fridge", QMCode = "QM-7" };

        // InvokeAsync runs Create on the renderer's dispatcher, as a UI event would.
        await dialogs.InvokeAsync(() => JournalQrCodeDialog.Create(dialogService, journal));
        Assert.Equal($"http://localhost/journals/{journal.Id}/rows/add", dialogs.FindComponent<TelerikQRCode>().Instance.Value);
        Assert.Contains("QM-7", dialogs.Markup);

        await dialogs.InvokeAsync(() => GroupQrCodeDialog.Create(dialogService, new GroupResponse { DepartmentName = "Laboratory", Name = "Fridges" }));
        // The journal dialog is still open, so two QR codes are rendered and index 1 is the
        // group's. Department "Laboratory" and name "Fridges" become the query
        // department=Laboratory&group=Fridges.
        Assert.Equal("http://localhost/journals?department=Laboratory&group=Fridges", dialogs.FindComponents<TelerikQRCode>()[1].Instance.Value);
    }

    [Fact]
    public async Task Scan_page_opens_the_scanned_journals_entry_form_and_refuses_what_is_no_url()
    {
        await using var client = new ClientContext();
        var page = client.Render<QrCodeScanPage>();
        var journalId = Guid.NewGuid();

        page.Find("form input").Input("QM-7");
        page.Find("form").Submit();
        // "QM-7" is not an absolute URI, so the page shows the parse error instead of navigating.
        Assert.Contains("Barcode can not be parsed into a URI", page.Markup);

        page.Find("form input").Input($"http://localhost/journals/{journalId}/rows/add");
        page.Find("form").Submit();
        // A valid scanned URL is navigated to unchanged.
        Assert.Equal($"http://localhost/journals/{journalId}/rows/add", client.Services.GetRequiredService<NavigationManager>().Uri);
    }
}
