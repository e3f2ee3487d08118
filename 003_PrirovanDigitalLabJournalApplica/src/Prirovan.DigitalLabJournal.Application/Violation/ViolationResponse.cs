/*
 * Carries a violation recorded against a journal version. It holds the fields describing whether
 * and why the violation was handled, plus an Aggregated block of related journal, version and user
 * data for display.
 */
using System.Text.Json.Serialization;

namespace Prirovan.DigitalLabJournal.Application.Violation;

public sealed record ViolationResponse
{
    public Guid Id { get; set; }
    public Guid VersionId { get; set; }
    public DateTimeOffset Occurrence { get; set; }
    public string? Description { get; set; }
    public bool TookCareOfThis { get; set; }
    public string? ReasonAction { get; set; }
    public Guid? UpdatedById { get; set; }
    public DateTimeOffset? UpdatedOn { get; set; }
    
    /// <summary>
    /// JsonInclude lets System.Text.Json read and write this property even though its setter is
    /// private.
    /// </summary>
    [JsonInclude]
    public Aggregated AggregatedData { get; private set; }
    
    public ViolationResponse()
    {
        // Guarantees AggregatedData is never null after normal construction or deserialization.
        AggregatedData = new();
    }
    
    /// <summary>
    /// Because the record declares this copy constructor, with-expressions use it.
    /// </summary>
    private ViolationResponse(ViolationResponse original)
    {
        Id = original.Id;
        VersionId = original.VersionId;
        Occurrence = original.Occurrence;
        Description = original.Description;
        TookCareOfThis = original.TookCareOfThis;
        ReasonAction = original.ReasonAction;
        UpdatedById = original.UpdatedById;
        UpdatedOn = original.UpdatedOn;
        // Copies the reference, so a copy and its original share one Aggregated instance, and
        // changes made through either are visible in both.
        AggregatedData = original.AggregatedData;
    }
    
    public sealed class Aggregated
    {
        public Guid JournalId { get; set; } = default!;
        public string JournalQMCode { get; set; } = string.Empty;
        public int VersionIndex { get; set; } = default!;
        public string UpdatedByName { get; set; } = default!;
    }
}
