/*
 * Bundles the journal-side repositories behind one injectable object: journals, versions, columns,
 * expected value ranges, rows, row values and their history, groups and group links, violations,
 * data types and departments. Managers such as DataTypeManager take this locator and pick the
 * repository they need from it rather than injecting each repository on its own.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Repositories;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals;

public interface IJournalServiceLocator
{
    IJournalRepository JournalRepository { get; }
    IJournalVersionRepository JournalVersionRepository { get; }
    IJournalColumnRepository JournalColumnRepository { get; }
    IExpectedValueRangeRepository ExpectedValueRangeRepository { get; }
    IJournalRowRepository JournalRowRepository { get; }
    IJournalRowValueRepository JournalRowValueRepository { get; }
    IJournalRowValueHistoryRepository JournalRowValueHistoryRepository { get; }
    IGroupRepository GroupRepository { get; }
    IGroupJournalRepository GroupJournalRepository { get; }
    IViolationRepository ViolationRepository { get; }
    IDataTypeRepository DataTypeRepository { get; }
    IDepartmentRepository DepartmentRepository { get; }
}
