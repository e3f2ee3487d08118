/*
 * Sets the breadcrumb trail once, when the date and time format page first initializes, passing
 * each label through the localizer.
 */
namespace Prirovan.DigitalLabJournal.Client.Pages.AppInfo.Localization.Properties
{
    public partial class CurrentCultureDateTimeFormat
    {
        protected override void OnInitialized()
        {
            // Only Home links anywhere; the other four items point to "#" and are disabled, so
            // they show the page's place without navigating.
            _breadcrumbService.SetBreadcrumbItems(
               [
                   new(_localizer["Home"], href: "/"),
                   new(_localizer["Proof of Concepts"],  href: "#", disabled: true),
                   new(_localizer["Localization"],  href: "#", disabled: true),
                   new(_localizer["Properties"], href: "#", disabled: true),
                   new(_localizer["DateTime Format"], href: "#", disabled: true),
               ]
           );
        }
    }
}
