using Prirovan.DigitalLabJournal.Application.JournalRows.RowValueApi;

namespace Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;

/// <summary>
/// Request to replace the values of an existing row. The server validator allows this only for the
/// last inserted row of the active version.
/// </summary>
public class EditJournalRowApiRequest
{
    /// <summary>
    ///  The id of the journal.
    /// </summary>
    public Guid JournalId { get; set; }

    /// <summary>
    /// The id of the version.
    /// </summary>
    public Guid VersionId { get; set; }
    
    /// <summary>
    /// The id of the edited row.
    /// </summary>
    public Guid RowId { get; set; }

    /// <summary>
    /// Comment for changing the row.
    /// </summary>
    public string Reason { get; set; }

    /// <summary>
    /// List of column data.
    /// </summary>
    public List<RowValueApiRequest> Values { get; set; } = new();
}
