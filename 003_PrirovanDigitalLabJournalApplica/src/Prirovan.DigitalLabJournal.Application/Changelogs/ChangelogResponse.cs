/*
 * One changelog version: its label, an optional release date and its change lines per category,
 * starting empty.
 */
namespace Prirovan.DigitalLabJournal.Application.Changelogs;

public class ChangelogResponse
{
    public string? Version { get; set; }

    public DateTimeOffset? ReleaseDate { get; set; }
    
    public Dictionary<ChangelogType, List<string>> Changes { get; set; }= [];
}
