/*
 * Audit fields an entity exposes: who created it and when, and optionally who modified or deleted
 * it and when.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Contracts;

public interface IAuditable
{
    string CreatedBy { get; set; }

    DateTimeOffset CreatedOn { get; set; }

    string? ModifiedBy { get; set; }

    DateTimeOffset? ModifiedOn { get; set; }

    string? DeletedBy { get; set; }

    DateTimeOffset? DeletedOn { get; set; }
}
