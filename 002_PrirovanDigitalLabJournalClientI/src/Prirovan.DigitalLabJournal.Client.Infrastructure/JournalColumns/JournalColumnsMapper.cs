/*
 * Produces a copy of a column request through a record with-expression, replacing its expected
 * value range with the result of ExpectedValueRangesMapper.Clone.
 */
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;
using Prirovan.DigitalLabJournal.Client.Infrastructure.ExpectedValueRanges;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.JournalColumns;

public sealed class JournalColumnsMapper
{
    private readonly ExpectedValueRangesMapper _expectedValueRangesMapper;

    public JournalColumnsMapper(ExpectedValueRangesMapper expectedValueRangesMapper)
    {
        _expectedValueRangesMapper = expectedValueRangesMapper;
    }

    public ColumnApiRequest Clone(ColumnApiRequest column)
    {
        // A with-expression copies the record shallowly, so every other reference-type member
        // stays shared with the original column.
        return column with { ExpectedValueRange = _expectedValueRangesMapper.Clone(column.ExpectedValueRange) };
    }
}
