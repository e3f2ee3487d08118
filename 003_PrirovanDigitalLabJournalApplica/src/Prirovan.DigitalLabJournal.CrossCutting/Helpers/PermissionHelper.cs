/*
 * Generates permission names of the same form as the policies the server routes require: one bare
 * name per module plus one name per allowed action.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Helpers;

public sealed class PermissionHelper
{
    /// <summary>
    /// Maps each module to its actions; adding an action here adds a Permissions.Module.Action
    /// name.
    /// </summary>
    private static readonly Dictionary<string, string[]> ModuleActions = new()
    {
        ["Journals"] = ["View", "Create", "Edit", "Delete"],
        ["Versions"] = ["View", "Create", "Edit", "Delete", "Release"],
        ["Rows"] = ["View", "Create", "Edit"],
        ["Groups"] = ["View", "Create", "Edit", "Delete"],
        ["Violations"] = ["View", "Edit"]
    };

    public IReadOnlyList<string> GetPermissions()
    {
        // Prepend puts each module's bare name before its actions, e.g. Violations gives
        // Permissions.Violations, Permissions.Violations.View and Permissions.Violations.Edit;
        // five modules and 18 actions give 23 names.
        return ModuleActions
            .SelectMany(module => module.Value.Select(action => $"Permissions.{module.Key}.{action}").Prepend($"Permissions.{module.Key}"))
            .ToList();
    }

    public IReadOnlyList<string> GetHostTenantPermissions()
    {
        return [];
    }
}
