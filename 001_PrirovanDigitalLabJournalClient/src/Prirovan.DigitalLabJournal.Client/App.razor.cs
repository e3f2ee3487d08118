/*
 * Root component's code-behind; it only injects a string localizer typed to App.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Client;

public partial class App
{
    [Inject] IStringLocalizer<App> _localizer { get; set; }
}
