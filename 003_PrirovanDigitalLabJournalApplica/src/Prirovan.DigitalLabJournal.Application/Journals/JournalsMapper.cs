/*
 * Converts between journal database objects and JournalResponse, and prepares database objects for
 * adding, locking and unlocking. The list overload joins each journal with its active version,
 * department and row flag, then delegates to the single-journal Map. The Add, Lock and Unlock
 * mappers set fields on a database object that the repository then persists.
 */
#region

using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;

#endregion

namespace Prirovan.DigitalLabJournal.Application.Journals;

public sealed class JournalsMapper
{
    public List<JournalResponse> Map(IReadOnlyList<IJournalDbObject> journals)
    {
        // Supplies no version, department or row data, so every response is editable and deletable
        // and has an empty department name.
        return journals.Select(journal => Map(journal, null, null, false)).ToList();
    }

    public List<JournalResponse> Map(IReadOnlyList<IJournalDbObject> journals, Dictionary<Guid, Guid?> journalIdsWithActiveVersionId, IEnumerable<Guid> journalsWhichHasRow,
        IReadOnlyList<IDepartmentDbObject> departments)
    {
        var journalResponses = new List<JournalResponse>();
        foreach (var journal in journals)
        {
            // When the journal is not in the dictionary, activeVersionId stays null.
            journalIdsWithActiveVersionId.TryGetValue(journal.Id!.Value, out var activeVersionId);
            // Both lookups scan linearly for each journal. For example, 100 journals and 20
            // departments take up to 2,000 department comparisons.
            var department = departments.FirstOrDefault(li => li.Id == journal.DepartmentId);
            var hasRow = journalsWhichHasRow.Any(o => o.Equals(journal.Id));
            var journalApi = Map(journal, activeVersionId, department, hasRow);
            journalResponses.Add(journalApi);
        }

        return journalResponses;
    }

    public JournalResponse Map(IJournalDbObject journal, Guid? activeVersionId, IDepartmentDbObject department, bool hasRow, string lockedByName = "")
    {
        return new JournalResponse
        {
            Id = journal.Id!.Value,
            Name = journal.Name,
            QMCode = journal.QMCode,
            LockedOn = journal.LockedOn,
            LockedById = journal.LockedById,
            LockedByName = lockedByName,
            DepartmentId = journal.DepartmentId,
            EditableJournal = !hasRow,
            DeletableJournal = !hasRow,
            AggregatedData =
            {
                DepartmentName = department?.Name ?? string.Empty,
                ActiveVersionId = activeVersionId
            }
        };
    }

    public IJournalDbObject MapAdd(IJournalRepository factory, AddJournalApiRequest apiRequest)
    {
        // The repository supplies the new object. Name and QMCode are trimmed before it is stored.
        var journalFactory = factory.GetInstance(null);
        journalFactory.Name = apiRequest.Name.Trim();
        journalFactory.QMCode = apiRequest.QMCode.Trim();
        journalFactory.DepartmentId = apiRequest.DepartmentId;
        return journalFactory;
    }

    public IJournalDbObject MapLock(IJournalDbObject journal, DateTimeOffset lockedOn, Guid lockedBy)
    {
        // Changes the given object in place and returns that same instance.
        journal.LockedOn = lockedOn;
        journal.LockedById = lockedBy;
        return journal;
    }

    public IJournalDbObject MapUnlock(IJournalDbObject journal)
    {
        // Both lock fields are cleared together, which makes IsLocked false in the response built
        // afterwards.
        journal.LockedOn = null;
        journal.LockedById = null;
        return journal;
    }
}
