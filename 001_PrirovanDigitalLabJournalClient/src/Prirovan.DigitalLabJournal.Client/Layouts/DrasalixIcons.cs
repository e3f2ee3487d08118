/*
 * Gives the client short, app-specific names for MudBlazor's filled Material icons, so markup can
 * refer to DrasalixIcons instead of the library's icon paths.
 */
using MudBlazor;

namespace Prirovan.DigitalLabJournal.Client.Layouts;

public static class DrasalixIcons
{
    public static readonly string Add = Icons.Material.Filled.Add;
    public static readonly string Back = Icons.Material.Filled.ArrowBack;
    public static readonly string Cancel = Icons.Material.Filled.Cancel;
    public static readonly string Check = Icons.Material.Filled.Check;
    public static readonly string Close = Icons.Material.Filled.Close;
    public static readonly string Delete = Icons.Material.Filled.Delete;
    /// <summary>
    /// Down uses the downward arrow icon.
    /// </summary>
    public static readonly string Down = Icons.Material.Filled.ArrowDownward;
    public static readonly string Edit = Icons.Material.Filled.Edit;
    /// <summary>
    /// Entries use the table-rows icon.
    /// </summary>
    public static readonly string Entries = Icons.Material.Filled.TableRows;
    /// <summary>
    /// Eye uses the visibility icon.
    /// </summary>
    public static readonly string Eye = Icons.Material.Filled.Visibility;
    /// <summary>
    /// Groups use the folder icon.
    /// </summary>
    public static readonly string Group = Icons.Material.Filled.Folder;
    public static readonly string Home = Icons.Material.Filled.Home;
    /// <summary>
    /// Journals use the menu-book icon.
    /// </summary>
    public static readonly string Journal = Icons.Material.Filled.MenuBook;
    public static readonly string Lock = Icons.Material.Filled.Lock;
    public static readonly string Preview = Icons.Material.Filled.Preview;
    public static readonly string Print = Icons.Material.Filled.Print;
    public static readonly string QRCode = Icons.Material.Filled.QrCode;
    public static readonly string Refresh = Icons.Material.Filled.Refresh;
    /// <summary>
    /// Release uses the publish icon.
    /// </summary>
    public static readonly string Release = Icons.Material.Filled.Publish;
    public static readonly string Search = Icons.Material.Filled.Search;
    /// <summary>
    /// Unlock uses the open-lock icon.
    /// </summary>
    public static readonly string Unlock = Icons.Material.Filled.LockOpen;
    public static readonly string Up = Icons.Material.Filled.ArrowUpward;
    /// <summary>
    /// Versions use the history icon.
    /// </summary>
    public static readonly string Versions = Icons.Material.Filled.History;
    /// <summary>
    /// Violations use the warning icon.
    /// </summary>
    public static readonly string Violation = Icons.Material.Filled.Warning;
}
