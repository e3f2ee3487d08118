/*
 * Server tests for journal rows through ClientApi against the shared ServerFactory. Each test
 * makes a journal with one released version whose columns come from ClientApi.Column, then adds
 * rows through Row, which pairs values with the columns in sort order. They cover listing and
 * editing the last row with its value history, the checks of each value against its column's type
 * and range, and the execution interval that blocks a second row too soon.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.JournalRows.AddJournalRow;
using Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;
using Prirovan.DigitalLabJournal.Application.JournalRows.RowValueApi;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ExpectedValueRangeApi;
using Prirovan.DigitalLabJournal.Application.Temporary.Entities;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.Server.Persistence;

namespace Prirovan.DigitalLabJournal.Tests.Server;

public sealed class JournalRowApiTests(ServerFactory factory) : IClassFixture<ServerFactory>
{
    /// <summary>
    /// Cron for midnight on January 1 once a year; after one accepted row, another right away is
    /// refused as too early.
    /// </summary>
    private const string Yearly = "0 0 1 1 *";

    [Fact]
    public async Task Entry_is_added_listed_and_the_last_edited_with_reason_keeping_the_history()
    {
        var api = await ClientApi.Login(factory);
        var (journal, version) = await api.AddJournalWithVersion(null, api.Column(1, PrimitiveDataType.Integer), api.Column(2, PrimitiveDataType.String, required: false));
        // Integer 5 and a null value for the optional string column.
        var added = (await api.Rows.Add(journal.Id, version.Id, Row(journal, version, 5, null), default)).Payload;
        var last = (await api.Rows.Add(journal.Id, version.Id, Row(journal, version, 6, "second"), default)).Payload;

        var rows = (await api.Rows.GetAll(journal.Id, version.Id, null, default)).Payload;
        // Rows come back newest first, and only the newest row is editable.
        Assert.Equal([last.Id, added.Id], rows.Select(r => r.Id));
        Assert.Equal([true, false], rows.Select(r => r.Editable));
        Assert.Equal(last.Id, (await api.Rows.GetLastInsertedRow(journal.Id, version.Id, default)).Payload!.Id);

        // Keeps the string "second" and changes the integer from 6 to 7.
        var edit = new EditJournalRowApiRequest { JournalId = journal.Id, VersionId = version.Id, RowId = last.Id, Reason = "Typo", Values = Row(journal, version, 7, "second").Values };
        var edited = (await api.Rows.Edit(journal.Id, version.Id, last.Id, edit, default)).Payload;
        // The edit response carries a single value, the integer 7 read back as a long.
        Assert.Equal(7L, Assert.Single(edited.Values).Value);
        // Editing the older row is refused with an error on RowId.
        var refused = await api.Rows.Edit(journal.Id, version.Id, added.Id, new EditJournalRowApiRequest { JournalId = journal.Id, VersionId = version.Id, RowId = added.Id, Reason = "Typo", Values = edit.Values }, default);
        Assert.Contains(refused.ApiErrorResponse!.ValidationErrors!, e => e.Name == nameof(EditJournalRowApiRequest.RowId));

        using var scope = factory.Services.CreateScope();
        // The value history stores the replaced integer as the string "6".
        Assert.Contains(scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().Set<JournalRowValueHistory>(), h => h.PreviousValue == "6");
    }

    [Theory]
    [InlineData(11, "5", "ABC", "should be less than '10'")]
    [InlineData(5, "5.123", "ABC", "maximum '2' decimal point")]
    [InlineData(5, "6.5", "ABC", "should be less than '6")]
    [InlineData(5, "5", "abc", "should match the pattern")]
    [InlineData(null, "5", "ABC", "is required")]
    [InlineData("x", "5", "ABC", "not convertible")]
    public async Task Entry_values_are_checked_against_the_columns(object? integer, string decimalValue, string text, string message)
    {
        var api = await ClientApi.Login(factory);
        var (journal, version) = await api.AddJournalWithVersion(Yearly,
            api.Column(1, PrimitiveDataType.Integer, new ExpectedValueRangeApiRequest { ExpectedValueRangeType = ExpectedValueRangeType.MinMax, MinValue = 0, MaxValue = 10 }),
            api.Column(2, PrimitiveDataType.Decimal, new ExpectedValueRangeApiRequest { ExpectedValueRangeType = ExpectedValueRangeType.ExpectedValueWithTolerance, DecimalValue = 5, LowerTolerance = 1, UpperTolerance = 1 }, decimalPlaces: 2),
            api.Column(3, PrimitiveDataType.String, new ExpectedValueRangeApiRequest { ExpectedValueRangeType = ExpectedValueRangeType.RegularExpression, Regex = "^[A-Z]{3}$" }));

        // Integer, decimal and string values go to columns 1 to 3 in sort order.
        var response = await api.Rows.Add(journal.Id, version.Id, Row(journal, version, integer, decimalValue, text), default);

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains(message, Assert.Single(response.ApiErrorResponse!.ValidationErrors!).Reason);
        // A valid row is still accepted afterwards, so the refused row did not use up the yearly
        // slot.
        Assert.True((await api.Rows.Add(journal.Id, version.Id, Row(journal, version, 5, "5.5", "ABC"), default)).IsSuccessStatusCode);
        // A second valid row right away is refused with the next allowed time.
        var early = await api.Rows.Add(journal.Id, version.Id, Row(journal, version, 5, "5.5", "ABC"), default);
        Assert.Contains("Next possible time", Assert.Single(early.ApiErrorResponse!.ValidationErrors!).Reason);
    }

    [Fact]
    public async Task Decimal_range_is_checked_without_a_decimal_places_limit()
    {
        var api = await ClientApi.Login(factory);
        var (journal, version) = await api.AddJournalWithVersion(null,
            api.Column(1, PrimitiveDataType.Decimal, new ExpectedValueRangeApiRequest { ExpectedValueRangeType = ExpectedValueRangeType.MinMax, MinValue = 0, MaxValue = 10 }));

        // 10.5 is above the maximum 10 even though the column sets no decimal places limit; 9.5 is
        // accepted.
        Assert.Equal(HttpStatusCode.BadRequest, (await api.Rows.Add(journal.Id, version.Id, Row(journal, version, "10.5"), default)).StatusCode);
        var row = (await api.Rows.Add(journal.Id, version.Id, Row(journal, version, "9.5"), default)).Payload;
        var edit = new EditJournalRowApiRequest { JournalId = journal.Id, VersionId = version.Id, RowId = row.Id, Reason = "Typo", Values = Row(journal, version, "10.5").Values };
        // Editing the accepted row to 10.5 is refused by the same range check.
        Assert.Equal(HttpStatusCode.BadRequest, (await api.Rows.Edit(journal.Id, version.Id, row.Id, edit, default)).StatusCode);
    }

    /// <summary>
    /// Zip stops at the shorter sequence, so surplus values or columns are dropped. The ! only
    /// silences the nullable warning; a null value is still sent, as the "is required" case needs.
    /// </summary>
    private static AddJournalRowApiRequest Row(JournalResponse journal, JournalVersionResponse version, params object?[] values) => new()
    {
        JournalId = journal.Id,
        VersionId = version.Id,
        Values = version.Columns.OrderBy(c => c.SortOrder).Zip(values, (column, value) => new RowValueApiRequest { ColumnName = column.Name, Value = value! }).ToList()
    };
}
