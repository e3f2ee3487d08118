/*
 * Server tests for groups, violations and the changelog against the shared ServerFactory, each
 * logging in as administrator through ClientApi. The group test covers name uniqueness and journal
 * assignment through the API. The violation test writes versions and a row straight into
 * ApplicationDbContext, runs ViolationDetector.Detect at chosen times and then reads and edits the
 * stored violations over the API. The changelog test reads without logging in.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Prirovan.DigitalLabJournal.Application.Changelogs;
using Prirovan.DigitalLabJournal.Application.Groups.AddGroups;
using Prirovan.DigitalLabJournal.Application.Groups.EditGroup;
using Prirovan.DigitalLabJournal.Application.Temporary.Entities;
using Prirovan.DigitalLabJournal.Application.Violation.EditViolation;
using Prirovan.DigitalLabJournal.Application.Violation.EditViolations;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Changelogs;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;
using Prirovan.DigitalLabJournal.Server.Persistence;
using Prirovan.DigitalLabJournal.Server.Services;

namespace Prirovan.DigitalLabJournal.Tests.Server;

public sealed class GroupViolationApiTests(ServerFactory factory) : IClassFixture<ServerFactory>
{
    [Fact]
    public async Task Groups_are_added_listed_edited_and_deleted_with_unique_names()
    {
        var api = await ClientApi.Login(factory);
        // Two journals: the first is assigned when the group is created, both are assigned in the
        // later edit.
        var journals = new[] { await api.AddJournal(), await api.AddJournal() };
        var name = ClientApi.Unique("Group");
        var group = (await api.Groups.Add(new AddGroupApiRequest { DepartmentId = api.DepartmentId, Name = name, JournalIds = [journals[0].Id] }, default)).Payload;
        var other = (await api.Groups.Add(new AddGroupApiRequest { DepartmentId = api.DepartmentId, Name = ClientApi.Unique("Group") }, default)).Payload;

        // An upper-cased copy of an existing name padded with spaces and a null name are both
        // refused with one error on Name, so the name check ignores case and surrounding spaces.
        foreach (var taken in new[] { $" {name.ToUpperInvariant()} ", null })
        {
            var refused = await api.Groups.Add(new AddGroupApiRequest { DepartmentId = api.DepartmentId, Name = taken }, default);
            Assert.Equal(nameof(AddGroupApiRequest.Name), Assert.Single(refused.ApiErrorResponse!.ValidationErrors!).Name);
        }

        var edit = new EditGroupApiRequest { GroupId = other.Id, DepartmentId = api.DepartmentId, Name = name };
        // Renaming the other group to the taken name answers 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await api.Groups.Edit(other.Id, edit, default)).StatusCode);
        edit.Name = "Renamed " + name;
        edit.JournalIds = [.. journals.Select(j => j.Id)];
        Assert.Equal(2, (await api.Groups.Edit(other.Id, edit, default)).Payload.GroupJournals.Count);
        // Listing journals with the renamed group's name as the second argument returns both
        // journals assigned in the edit.
        Assert.Equal(2, (await api.Journals.GetAll([], edit.Name, null, default)).Payload.Count);
        Assert.Contains((await api.Groups.GetAll(default)).Payload, g => g.Id == group.Id);

        Assert.Equal(HttpStatusCode.NoContent, (await api.Groups.Delete(group.Id, default)).StatusCode);
        // After the delete the group is gone and Get answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await api.Groups.Get(group.Id, default)).StatusCode);
    }

    [Fact]
    public async Task Missed_intervals_become_violations_once_and_get_a_reason()
    {
        var api = await ClientApi.Login(factory);
        var validFrom = ClientApi.Today.AddDays(-10);
        var journal = await api.AddJournal();
        // Daily at 12:00, valid and released from local midnight ten days ago; it is written
        // directly to the database so it can start in the past.
        var version = new JournalVersion { Id = Guid.NewGuid(), JournalId = journal.Id, VersionIndex = 1, ExecutionInterval = "0 12 * * *", ValidFrom = validFrom, ReleasedOn = validFrom };
        // Version 2, valid from day 4, limits how far version 1's intervals run.
        var next = new JournalVersion { Id = Guid.NewGuid(), JournalId = journal.Id, VersionIndex = 2, ValidFrom = validFrom.AddDays(4), ReleasedOn = validFrom };
        using (var scope = factory.Services.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            // The row at 37 hours falls in the [36h, 60h) interval, so that interval does not
            // become a violation.
            db.AddRange(version, next, new JournalRow { Id = Guid.NewGuid(), VersionId = version.Id, CreatedOn = validFrom.AddHours(37) });
            db.SaveChanges();

            // Intervals until 3 days + 1 hour: [0h, 12h), [12h, 36h), [36h, 60h) with the row; the second version ends them at 4 days.
            Assert.Equal(2, ViolationDetector.Detect(db, validFrom.AddHours(73)));
            // A second run at the same moment finds nothing new, so each missed interval is stored
            // once.
            Assert.Equal(0, ViolationDetector.Detect(db, validFrom.AddHours(73)));
            // Much later only one more violation appears, the one at 60 hours; nothing is added
            // past the start of version 2.
            Assert.Equal(1, ViolationDetector.Detect(db, validFrom.AddDays(30)));
        }

        // Violations come back newest occurrence first: 60h, 12h, 0h.
        var violations = (await api.Violations.GetAll(false, version.Id, null, default)).Payload;
        Assert.Equal([validFrom.AddHours(60), validFrom.AddHours(12), validFrom], violations.Select(v => v.Occurrence));
        // Giving one violation a reason marks it as taken care of.
        var first = (await api.Violations.EditReason(new EditViolationReasonActionApiRequest { ViolationId = violations[0].Id, ReasonAction = "Power cut" }, default)).Payload;
        Assert.True(first.TookCareOfThis);
        // One request sets the same reason on all three violations.
        var all = (await api.Violations.EditGroupReasons(new EditViolationsReasonActionApiRequest { ViolationIds = violations.Select(v => v.Id), ReasonAction = "Holiday" }, default)).Payload;
        Assert.All(all, v => Assert.Equal("Holiday", v.ReasonAction));
        // Removing the reason clears TookCareOfThis again.
        Assert.False((await api.Violations.DeleteReason(first.Id, default)).Payload.TookCareOfThis);
        // With the first filter set to true, the two violations that still have a reason are
        // listed.
        Assert.Equal(2, (await api.Violations.GetAll(true, version.Id, null, default)).Payload.Count);
    }

    [Fact]
    public async Task Changelog_is_read()
    {
        // An ApiService without a token reads the changelog, which holds exactly one version with
        // at least one Added entry.
        var changelog = (await new ChangelogsApiService(factory.CreateApiService(), new ChangelogsEndpoints()).GetAllVersions(default)).Payload;
        Assert.NotEmpty(Assert.Single(changelog).Changes[ChangelogType.Added]);
    }
}
