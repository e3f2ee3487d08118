/*
 * Builds an edit request from a fetched journal row. The journal and version ids come from the
 * caller, and the row id and values come from the row itself.
 */
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalRowValues;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.JournalRows;

public sealed class JournalRowsMapper
{
    private readonly RowValuesMapper _rowValuesMapper;

    public JournalRowsMapper(RowValuesMapper rowValuesMapper)
    {
        _rowValuesMapper = rowValuesMapper;
    }

    public EditJournalRowApiRequest Map(Guid journalId, Guid versionId, JournalRowResponse journalRow)
    {
        return new EditJournalRowApiRequest
        {
            JournalId = journalId,
            VersionId = versionId,
            RowId = journalRow.Id,
            Values = journalRow.Values.Select(_rowValuesMapper.Map).ToList()
        };
    }
}
