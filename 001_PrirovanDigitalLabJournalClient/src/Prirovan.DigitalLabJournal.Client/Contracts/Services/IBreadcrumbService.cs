/*
 * Holds the MudBlazor breadcrumb items and offers reset, replace and a change event.
 */
using MudBlazor;

namespace Prirovan.DigitalLabJournal.Client.Contracts.Services;

public interface IBreadcrumbService
{
    event EventHandler BreadcrumbChanged;
    List<BreadcrumbItem> BreadcrumbItems { get; set; }
    void Reset();
    void SetBreadcrumbItems(List<BreadcrumbItem> breadcrumbItems);
}
