namespace Prirovan.DigitalLabJournal.Application.Entities;

/// <summary>
/// Holds only an Id; no other tenant data is stored on this type.
/// </summary>
public class Tenant
{
    public Guid Id { get; set; }
}
