/*
 * Holds the current breadcrumb list and raises BreadcrumbChanged when a new list is set.
 */
namespace Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;

public sealed class BreadcrumbService : IBreadcrumbService
{
    public event EventHandler BreadcrumbChanged;
    public List<BreadcrumbItem> BreadcrumbItems { get; set; } = new List<BreadcrumbItem>();

    /// <summary>
    /// Reset does not raise BreadcrumbChanged; only SetBreadcrumbItems notifies subscribers.
    /// </summary>
    public void Reset()
    {
        BreadcrumbItems = new List<BreadcrumbItem>();
    }

    public void SetBreadcrumbItems(List<BreadcrumbItem> breadcrumbItems)
    {
        BreadcrumbItems = breadcrumbItems;
        BreadcrumbChanged?.Invoke(this, EventArgs.Empty);
    }
}
