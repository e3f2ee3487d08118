/*
 * Converts journal rows between database objects and API shapes. It builds response rows from
 * stored rows, values, columns and creators, creates a new row from an add request, and applies an
 * edit request column by column through value histories. The list Map picks each row's values and
 * creator, hands them to the single-row Map, then sorts the results newest first. Editing reports
 * the changed columns through an out list, which the last Map turns into an edited-row response.
 * Per-value conversion is delegated to the injected JournalRowValueMapper.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Application.JournalRows.AddJournalRow;
using Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;
using Prirovan.DigitalLabJournal.Application.JournalRows.RowValueApi;

namespace Prirovan.DigitalLabJournal.Application.JournalRows;

public sealed class JournalRowMapper
{
    private readonly JournalRowValueMapper _rowValueMapper;

    public JournalRowMapper(JournalRowValueMapper rowValueMapper)
    {
        _rowValueMapper = rowValueMapper;
    }

    /// <summary>
    /// Each row's values are filtered from the full list by RowId. Every row's CreatedById must
    /// match a creator, or First throws. Results are ordered by CreatedOn.DateTime, descending.
    /// </summary>
    public List<JournalRowResponse> Map(
        IReadOnlyList<IJournalRowDbObject> rows,
        IReadOnlyList<IJournalRowValueDbObject> rowValues,
        IReadOnlyList<IJournalColumnDbObject> columns,
        IReadOnlyList<IUserDbObjecct> creators,
        Guid? lastEditableRowId)
    {
        return rows
            .Select(row =>
            {
                var rowRowValues =
                    rowValues.Where(o => o.RowId.Equals(row.Id))
                        .ToList();

                var creator = creators.First(o => o.Id.Equals(row.CreatedById));

                return Map(row, rowRowValues, columns, creator, lastEditableRowId);
            })
            .OrderByDescending(o => o.CreatedOn.DateTime)
            .ToList();
    }

    /// <summary>
    /// Passes default, a null id, so Editable comes out false.
    /// </summary>
    public JournalRowResponse Map(
        IJournalRowDbObject row,
        List<IJournalRowValueDbObject> rowValues,
        IReadOnlyList<IJournalColumnDbObject> columns,
        IUserDbObjecct creator)
    {
        return Map(row, rowValues, columns, creator, default);
    }

    /// <summary>
    /// Editable is true only when lastEditableRowId has a value equal to this row's Id. For
    /// example, a null id gives false. Row.Id must be set, or reading .Value throws.
    /// </summary>
    public JournalRowResponse Map(
        IJournalRowDbObject row,
        List<IJournalRowValueDbObject> rowValues,
        IReadOnlyList<IJournalColumnDbObject> columns,
        IUserDbObjecct creator,
        Guid? lastEditableRowId)
    {
        return new JournalRowResponse
        {
            Id = row.Id!.Value,
            CreatedById = row.CreatedById,
            CreatedOn = row.CreatedOn,
            Values = _rowValueMapper.Map(rowValues, columns),
            AggregatedData =
            {
                CreatedByName = creator.FullName
            },
            Editable = lastEditableRowId.HasValue && row.Id!.Value.Equals(lastEditableRowId.Value)
        };
    }


    /// <summary>
    /// Builds an unsaved row from the repository's GetInstance and stamps creator, version and time
    /// on it. Each requested value's ColumnName must exactly equal some column's Name, or First
    /// throws.
    /// </summary>
    public IJournalRowDbObject MapCreate(IJournalRowRepository factoryForRow, IJournalRowValueRepository factoryForValues,
        AddJournalRowApiRequest rowRequest, Guid versionId, IReadOnlyList<IJournalColumnDbObject> columns,
        Guid userId, DateTimeOffset createdTime)
    {
        IJournalRowDbObject row = factoryForRow.GetInstance();

        row.CreatedById = userId;
        row.VersionId = versionId;
        row.CreatedOn = createdTime;

        foreach (var rowValue in rowRequest
                     .Values
                     .Select(rowValueRequest =>
                     {
                         var column = columns.First(o => o.Name.Equals(rowValueRequest.ColumnName));

                         return _rowValueMapper.MapCreate(factoryForValues, rowValueRequest, column);
                     })
                     .ToList())
        {
            row.JournalRowValues.Add(rowValue);
        }

        return row;
    }

    /// <summary>
    /// For every given column, the request must hold a value with the same name and the row must
    /// already hold a value for the column's Id, or First throws. Request values naming no column
    /// are ignored. The same row instance is returned.
    /// </summary>
    public IJournalRowDbObject MapEdit(IJournalRowDbObject row, IJournalRowValueHistoryRepository factoryForHistories,
        EditJournalRowApiRequest rowRequest,
        IReadOnlyList<IJournalColumnDbObject> columns,
        Guid userId, DateTimeOffset editedTime,
        out List<RowValueApiRequest> changedColumns)
    {
        changedColumns = new List<RowValueApiRequest>();

        foreach (var column in columns)
        {
            var valueRequest = rowRequest.Values.First(o => o.ColumnName.Equals(column.Name)).Value;


            var value = row.JournalRowValues.First(o => o.ColumnId.Equals(column.Id));

            // A fresh history carrying the shared reason, editor and time is made for each column.
            // SetValueHistoryIfValueChanged decides its use, and only a true result records the
            // column as changed.
            var history = factoryForHistories.GetInstance();

            history.Reason = rowRequest.Reason;
            history.EditById = userId;
            history.EditOn = editedTime;

            if (value.SetValueHistoryIfValueChanged(history, valueRequest, column.ColumnPrimitiveDataType))
            {
                changedColumns.Add(new RowValueApiRequest
                {
                    ColumnName = column.Name,
                    Value = valueRequest
                });
            }
        }

        return row;
    }

    /// <summary>
    /// Passes the editor fields through unchanged, null included, and copies each changed column
    /// into a RowValue.
    /// </summary>
    public EditedJournalRowResponse Map(Guid? editorId, string? editorName, DateTimeOffset? editedOn,
        List<RowValueApiRequest> changedColumns)
    {
        return new EditedJournalRowResponse
        {
            EditById = editorId,
            AggregatedData =
            {
                EditByName = editorName
            },
            EditOn = editedOn,
            Values = changedColumns
                .Select(o => new RowValue
                {
                    ColumnName = o.ColumnName,
                    Value = o.Value
                })
                .ToList()
        };
    }
}
