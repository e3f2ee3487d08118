/*
 * Each repository here only creates a new entity with a fresh Guid as its id; none takes the
 * context, so nothing is tracked or saved until the caller passes the object to a repository that
 * adds it.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Application.Temporary.Entities;

namespace Prirovan.DigitalLabJournal.Server.Persistence.Repositories;

internal sealed class JournalColumnRepository : IJournalColumnRepository
{
    public IJournalColumnDbObject GetInstance() => new JournalColumn { Id = Guid.NewGuid() };
}

internal sealed class ExpectedValueRangeRepository : IExpectedValueRangeRepository
{
    public IExpectedValueRangeDbObject GetInstance() => new ExpectedValueRange { Id = Guid.NewGuid() };
}

internal sealed class JournalRowValueHistoryRepository : IJournalRowValueHistoryRepository
{
    public IJournalRowValueHistoryDbObject GetInstance() => new JournalRowValueHistory { Id = Guid.NewGuid() };
}

internal sealed class GroupJournalRepository : IGroupJournalRepository
{
    public IGroupJournalDbObject GetInstance() => new GroupJournal { Id = Guid.NewGuid() };
}
