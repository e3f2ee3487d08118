/*
 * Categories that a changelog section heading can map to, each with a fixed numeric value.
 */
namespace Prirovan.DigitalLabJournal.Application.Changelogs;

public enum ChangelogType
{
    Added = 0,
    
    Improved = 1,
    
    Deprecated = 2,
    
    Removed = 3,
    
    Fixed = 4,
    
    Security = 5
}
