/*
 * Holds UI state shared across the app. The screen-size and overlay flags raise their change
 * events only when a new value differs from the current one. It also keeps a password for the
 * two-factor step as a plain property.
 */
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;

namespace Prirovan.DigitalLabJournal.Client.Services;

public sealed class AppStateManager : IAppStateManager
{
    private bool _isSmallScreen;
    private bool _overlayVisible;

    public event EventHandler IsSmallScreenChanged;
    public event EventHandler OverlayVisibleChanged;

    public bool IsSmallScreen
    {
        get => _isSmallScreen;
        set
        {
            if (_isSmallScreen == value)
                return;

            _isSmallScreen = value;
            IsSmallScreenChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public bool OverlayVisible
    {
        get => _overlayVisible;
        set
        {
            if (_overlayVisible == value)
                return;

            _overlayVisible = value;
            OverlayVisibleChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public string UserPasswordFor2Fa { get; set; }
}
