/*
 * Supplies a MudBlazor theme with custom light-palette primary, secondary and app bar colours and
 * a 260px left drawer.
 */
using MudBlazor;

namespace Prirovan.DigitalLabJournal.Client.Layouts;

public sealed class DrasalixClientTheme
{
    public MudTheme Theme { get; } = new()
    {
        PaletteLight = new PaletteLight
        {
            Primary = "#1e5a8c",
            Secondary = "#2e7d6b",
            AppbarBackground = "#1e5a8c"
        },
        LayoutProperties = new LayoutProperties
        {
            DrawerWidthLeft = "260px"
        }
    };
}
