/*
 * Reads a Markdown-style changelog file and turns it into versions, each holding its change lines
 * grouped by category. GetAllVersions checks that the file exists, reads every line and passes the
 * lines to ParseChangelog. ParseChangelog walks the lines once, tracking the current version and
 * the current section. ParseChangeType maps each section heading to a ChangelogType. Versions come
 * back in file order, wrapped in an Ok result.
 */
namespace Prirovan.DigitalLabJournal.Application.Changelogs;

using System.Text.RegularExpressions;

using Common.Models;

public sealed class ChangelogManager
{
    /// <summary>
    /// The file is read again on every GetAllVersions call, so edits to it show up without a new
    /// instance.
    /// </summary>
    private readonly string _filePath;

    public ChangelogManager(string filePath)
    {
        _filePath = filePath;
    }

    public Result<IEnumerable<ChangelogResponse>> GetAllVersions()
    {
        // A missing file throws FileNotFoundException instead of returning a failed Result, so
        // callers must handle the exception.
        if (!File.Exists(_filePath))
        {
            throw new FileNotFoundException("Changelog file not found.", _filePath);
        }

        var lines = File.ReadAllLines(_filePath);
        var versions = ParseChangelog(lines);
        
        return Result<IEnumerable<ChangelogResponse>>.Response.Ok(versions);
    }

    private List<ChangelogResponse> ParseChangelog(string[] lines)
    {
        var versions = new List<ChangelogResponse>();
        ChangelogResponse? currentVersion = null;
        ChangelogType? currentChangeType = null;

        foreach (var line in lines)
        {
            // A heading such as "## [1.2.0]" followed by " - " and a yyyy-MM-dd date gives Version
            // "1.2.0" and a parsed ReleaseDate. "## [Unreleased]" has no date group, so its
            // ReleaseDate stays null.
            if (line.StartsWith("## ["))
            {
                // Это начало новой версии
                var match = Regex.Match(line, @"## \[(.*?)\](?: - (\d{4}-\d{2}-\d{2}))?");
                if (!match.Success)
                {
                    continue;
                }

                currentVersion = new ChangelogResponse
                {
                    Version = match.Groups[1].Value,
                    ReleaseDate = match.Groups[2].Success ? DateTimeOffset.Parse(match.Groups[2].Value) : null
                };
                versions.Add(currentVersion);
                // Clearing the section means that list items under the new version are ignored
                // until a recognised ### heading appears.
                currentChangeType = null;
            }
            else if (line.StartsWith("### ") && currentVersion != null)
            {
                // Это начало раздела типа изменений
                var changeTypeString = line[4..].Trim();
                // An unknown heading yields null, so the "- " items after it are dropped until the
                // next known heading.
                currentChangeType = ParseChangeType(changeTypeString);

                if (currentChangeType != null)
                {
                    // A fresh list is assigned, so a heading repeated within one version replaces
                    // the entries collected under it before.
                    currentVersion.Changes[currentChangeType.Value] = [];
                }
            }
            else if (line.StartsWith("- ") && currentVersion != null && currentChangeType != null)
            {
                // Это элемент списка изменений
                currentVersion.Changes[currentChangeType.Value].Add(line[2..].Trim());
            }
        }

        return versions;
    }

    private static ChangelogType? ParseChangeType(string? changeTypeString)
    {
        return changeTypeString.ToLower() switch
        {
            "added" => ChangelogType.Added,
            "improved" => ChangelogType.Improved,
            "deprecated" => ChangelogType.Deprecated,
            "removed" => ChangelogType.Removed,
            "fixed" => ChangelogType.Fixed,
            "security" => ChangelogType.Security,
            _ => null
        };
    }
}
