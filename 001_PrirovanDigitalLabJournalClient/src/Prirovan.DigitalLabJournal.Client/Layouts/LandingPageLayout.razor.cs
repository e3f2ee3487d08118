namespace Prirovan.DigitalLabJournal.Client.Layouts;

using Microsoft.AspNetCore.Components;

public partial class LandingPageLayout
{
    
}
