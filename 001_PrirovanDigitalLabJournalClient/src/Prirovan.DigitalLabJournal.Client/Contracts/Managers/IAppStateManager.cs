/*
 * Shared UI state: screen size and overlay flags, each with a change event, plus a slot for a 2FA
 * password.
 */
namespace Prirovan.DigitalLabJournal.Client.Contracts.Managers;

public interface IAppStateManager
{
    event EventHandler IsSmallScreenChanged;
    event EventHandler OverlayVisibleChanged;
    bool IsSmallScreen { get; set; }
    bool OverlayVisible { get; set; }
    string UserPasswordFor2Fa { get; set; }
}
