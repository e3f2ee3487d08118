/*
 * Single-method contract for navigating to a given URL.
 */
namespace Prirovan.DigitalLabJournal.Client.Contracts.Services;

public interface INavigationService
{
    void NavigateTo(string url);
}
