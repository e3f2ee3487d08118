/*
 * Adds a fixed, left-aligned, string-typed grid column bound to the row field CreatedByName. Its
 * title and bold header both show the localized text for "Created by". It takes no field name,
 * title or alignment from outside and supplies no cell template, so the grid renders the cells
 * itself.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Components.Datatypes.SystemTypes.DisplayTemplates
{
    public class CreatedByValue : ComponentBase
    {
        [Parameter]
        public IStringLocalizer Localizer { get; set; }
        [Inject]
        private NavigationHistory _navigationHistory { get; set; }
        [Inject]
        private NavigationManager _navigationManager { get; set; }
        [Inject]
        private ISnackbar _snackbar { get; set; }
        [Inject]
        private IDialogService _dialogService { get; set; }
        [Inject]
        private IBreadcrumbService _breadcrumbService { get; set; }
        [Inject]
        private ClientNavigationUrls _clientUrls { get; set; }
        [Inject]
        private IAppStateManager _appStateManager { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumn>(0);
            // The field name is fixed rather than passed in, so the grid reads this column from
            // each row's CreatedByName entry.
            builder.AddComponentParameter(1, "Field", "CreatedByName");
            builder.AddComponentParameter(2, "Title", Localizer["Created by"].Value);
            builder.AddComponentParameter(3, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Left);
            builder.AddComponentParameter(4, "FieldType", typeof(string));
            builder.AddAttribute(5, "HeaderTemplate", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenElement(6, "strong");
                headerBuilder.AddContent(7, Localizer["Created by"].Value);
                headerBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
