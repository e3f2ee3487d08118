/*
 * Creates each journal-related repository once per locator; those that take the context all share
 * this instance and its change tracker.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Repositories;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Server.Persistence.Repositories;

namespace Prirovan.DigitalLabJournal.Server.Persistence;

internal sealed class JournalServiceLocator(ApplicationDbContext db) : IJournalServiceLocator
{
    public IJournalRepository JournalRepository { get; } = new JournalRepository(db);
    public IJournalVersionRepository JournalVersionRepository { get; } = new JournalVersionRepository(db);
    /// <summary>
    /// These four repositories (columns, expected ranges, value histories and group journals) are
    /// built without the context. Their entities are exactly the child types whose ids the model
    /// never lets the database generate.
    /// </summary>
    public IJournalColumnRepository JournalColumnRepository { get; } = new JournalColumnRepository();
    public IExpectedValueRangeRepository ExpectedValueRangeRepository { get; } = new ExpectedValueRangeRepository();
    public IJournalRowRepository JournalRowRepository { get; } = new JournalRowRepository(db);
    public IJournalRowValueRepository JournalRowValueRepository { get; } = new JournalRowValueRepository(db);
    public IJournalRowValueHistoryRepository JournalRowValueHistoryRepository { get; } = new JournalRowValueHistoryRepository();
    public IGroupRepository GroupRepository { get; } = new GroupRepository(db);
    public IGroupJournalRepository GroupJournalRepository { get; } = new GroupJournalRepository();
    public IViolationRepository ViolationRepository { get; } = new ViolationRepository(db);
    public IDataTypeRepository DataTypeRepository { get; } = new DataTypeRepository(db);
    /// <summary>
    /// This is a separate DepartmentRepository instance from the one in IdentitiesServiceLocator,
    /// built on the context this locator received.
    /// </summary>
    public IDepartmentRepository DepartmentRepository { get; } = new DepartmentRepository(db);
}
