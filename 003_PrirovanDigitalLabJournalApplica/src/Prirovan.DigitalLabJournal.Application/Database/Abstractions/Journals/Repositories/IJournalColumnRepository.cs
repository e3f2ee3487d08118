/*
 * Only creates new journal column instances; it has no query or write methods.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;

public interface IJournalColumnRepository
{
    IJournalColumnDbObject GetInstance();
}
