/*
 * Server tests for journals and their versions through ClientApi against the shared ServerFactory.
 * They cover listing, locking, unlocking and deleting journals, field-level validation when adding
 * a journal, the life of versions from prepared request to release and delete, and the refusal to
 * delete a journal or version that already holds a row. Each test creates its own journals with
 * unique names, so tests sharing the server do not collide.
 */
using System.Net;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.JournalRows.AddJournalRow;
using Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Tests.Server;

public sealed class JournalApiTests(ServerFactory factory) : IClassFixture<ServerFactory>
{
    [Fact]
    public async Task Journals_are_added_listed_locked_unlocked_and_deleted()
    {
        var api = await ClientApi.Login(factory);
        var first = await api.AddJournal();
        var second = await api.AddJournal();
        // The third GetAll argument "Laboratory" still lists the new journal.
        Assert.Contains((await api.Journals.GetAll([], null, "Laboratory", default)).Payload, j => j.Id == second.Id);

        // Locking returns the updated journal with IsLocked set.
        var locked = (await api.Journals.UpdateStatus(first.Id, new UpdateJournalStatusApiRequest { Status = JournalStatus.Locked }, default)).Payload;
        Assert.True(locked.IsLocked);
        // Only the locked journal appears under the Locked filter.
        Assert.Equal([first.Id], (await api.Journals.GetAll([JournalStatus.Locked], null, null, default)).Payload.Select(j => j.Id));
        Assert.DoesNotContain((await api.Journals.GetAll([JournalStatus.Unlocked], null, null, default)).Payload, j => j.Id == first.Id);
        // A locked journal answers 410 Gone when a version is prepared, and adding a version fails
        // with an error on JournalId.
        Assert.Equal(HttpStatusCode.Gone, (await api.Versions.GetPreparedAddJournalVersionRequest(first.Id, default)).StatusCode);
        var version = await api.Versions.Add(first.Id, new AddJournalVersionApiRequest { JournalId = first.Id, Columns = [api.Column(1, PrimitiveDataType.String)] }, default);
        Assert.Contains(version.ApiErrorResponse!.ValidationErrors!, e => e.Name == nameof(AddJournalVersionApiRequest.JournalId));

        // After unlocking, preparing a version answers 200 again.
        Assert.False((await api.Journals.UpdateStatus(first.Id, new UpdateJournalStatusApiRequest { Status = JournalStatus.Unlocked }, default)).Payload.IsLocked);
        Assert.Equal(HttpStatusCode.OK, (await api.Versions.GetPreparedAddJournalVersionRequest(first.Id, default)).StatusCode);
        // The second journal has no versions or rows, so its delete succeeds, unlike the journal
        // in the last test.
        Assert.Equal(HttpStatusCode.NoContent, (await api.Journals.Delete(second.Id, default)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await api.Journals.Get(second.Id, default)).StatusCode);
    }

    [Theory]
    [InlineData("same name", nameof(AddJournalApiRequest.Name))]
    [InlineData("same QM-code", nameof(AddJournalApiRequest.QMCode))]
    [InlineData("unknown department", nameof(AddJournalApiRequest.DepartmentId))]
    public async Task Adding_a_journal_answers_the_server_rules_on_the_field(string mistake, string field)
    {
        var api = await ClientApi.Login(factory);
        var existing = await api.AddJournal();
        var request = new AddJournalApiRequest { Name = ClientApi.Unique("Journal"), QMCode = ClientApi.Unique("QM"), DepartmentId = api.DepartmentId };
        // Each case breaks one field of an otherwise valid request: an upper-cased existing name
        // (so the check ignores case), the existing QM code, or a random department id.
        request = mistake switch
        {
            "same name" => request with { Name = existing.Name.ToUpperInvariant() },
            "same QM-code" => request with { QMCode = existing.QMCode },
            _ => request with { DepartmentId = Guid.NewGuid() }
        };

        var response = await api.Journals.Add(request, default);

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        // Exactly one validation error, on the field named by the case.
        Assert.Equal([field], response.ApiErrorResponse!.ValidationErrors!.Select(e => e.Name));
    }

    [Fact]
    public async Task Versions_are_prepared_added_edited_released_listed_and_deleted()
    {
        var api = await ClientApi.Login(factory);
        var journal = await api.AddJournal();
        // The request prepared for a new journal holds one column.
        var prepared = (await api.Versions.GetPreparedAddJournalVersionRequest(journal.Id, default)).Payload;
        Assert.Single(prepared.Columns);

        prepared.ValidFrom = ClientApi.Today;
        // The single prepared column is replaced by three: integer, decimal with two places and
        // boolean.
        prepared.Columns = [api.Column(1, PrimitiveDataType.Integer), api.Column(2, PrimitiveDataType.Decimal, decimalPlaces: 2), api.Column(3, PrimitiveDataType.Boolean)];
        var added = (await api.Versions.Add(journal.Id, prepared, default)).Payload;
        var edit = new EditJournalVersionApiRequest { JournalId = journal.Id, VersionId = added.Id, Description = "Edited", ValidFrom = ClientApi.Today, Columns = [.. prepared.Columns] };
        Assert.Equal("Edited", (await api.Versions.Edit(journal.Id, added.Id, edit, default)).Payload.Description);
        Assert.NotNull((await api.Versions.Release(journal.Id, added.Id, default)).Payload.ReleasedOn);
        Assert.Equal(added.Id, (await api.Versions.GetLatestActiveVersion(journal.Id, default)).Payload.Id);

        // A second version valid from the same day as the released one is refused on ValidFrom.
        var next = await api.Versions.Add(journal.Id, prepared with { Description = "Next" }, default);
        Assert.Contains(next.ApiErrorResponse!.ValidationErrors!, e => e.Name == nameof(AddJournalVersionApiRequest.ValidFrom));
        // Without ValidFrom the version is stored as a draft, but Release refuses it with 400.
        var unscheduled = (await api.Versions.Add(journal.Id, prepared with { ValidFrom = null }, default)).Payload;
        Assert.Equal(HttpStatusCode.BadRequest, (await api.Versions.Release(journal.Id, unscheduled.Id, default)).StatusCode);

        // Indexes 1 and 2: the refused request did not take a version index.
        Assert.Equal([1, 2], (await api.Versions.GetAll(journal.Id, default)).Payload.Select(v => v.VersionIndex));
        Assert.Equal(HttpStatusCode.NoContent, (await api.Versions.Delete(journal.Id, unscheduled.Id, default)).StatusCode);
        // Deleting the draft leaves only the released version.
        Assert.Single((await api.Versions.GetAll(journal.Id, default)).Payload);
    }

    [Fact]
    public async Task Journal_and_version_with_entries_are_not_deleted()
    {
        var api = await ClientApi.Login(factory);
        // The column is named "String1" by ClientApi.Column, which is the ColumnName the row
        // sends.
        var (journal, version) = await api.AddJournalWithVersion(null, api.Column(1, PrimitiveDataType.String));
        await api.Rows.Add(journal.Id, version.Id, new AddJournalRowApiRequest { JournalId = journal.Id, VersionId = version.Id, Values = [new() { ColumnName = "String1", Value = "x" }] }, default);

        var journalDelete = await api.Journals.Delete(journal.Id, default);
        var versionDelete = await api.Versions.Delete(journal.Id, version.Id, default);

        // Both deletes answer 423 Locked, and each error message mentions "has row".
        Assert.Equal((HttpStatusCode.Locked, HttpStatusCode.Locked), (journalDelete.StatusCode, versionDelete.StatusCode));
        Assert.Contains("has row", journalDelete.ApiErrorResponse!.ErrorMessage);
        Assert.Contains("has row", versionDelete.ApiErrorResponse!.ErrorMessage);
    }
}
