/*
 * Adds a Telerik grid column for an int field, with a parameter-driven title, alignment and
 * optional localized description under the bold header. No cell template is supplied, so the grid
 * draws the values and applies the format built by GetDisplayFormat. Field is Name, which must
 * match the row data.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Grid;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Enums;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Client.Components.Datatypes.SystemTypes.DisplayTemplates
{
    public class IntValue: ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<GridColumn>(0);
            __builder.AddComponentParameter(1, "Field", Name);
            __builder.AddComponentParameter(2, "Title", Title);
            // Null here leaves the grid's default integer display; otherwise this is a composite
            // format.
            __builder.AddComponentParameter(3, "DisplayFormat", GetDisplayFormat());
            __builder.AddComponentParameter(4, "TextAlign", (Nullable<ColumnTextAlign>)(_telerikTextAlignConverter.GetTelerikTextAlign(TextAlign)));
            // Declares the column's type as int to the grid.
            __builder.AddComponentParameter(5, "FieldType", (Type)(typeof(int)));
            __builder.AddAttribute(6, "HeaderTemplate", (RenderFragment)((__builder2) => {
                __builder2.OpenElement(7, "strong");
                __builder2.AddContent(8, Title);
                __builder2.CloseElement();
                // The line break and the localized description are added only when Description is
                // non-empty.
                if (!string.IsNullOrEmpty(Description)) {
                    __builder2.AddMarkupContent(9, "<br>\r\n            ");
                    __builder2.OpenElement(10, "span");
                    __builder2.AddContent(11, this.Localizer[Description]);
                    __builder2.CloseElement();
                }
            }
            ));
            __builder.CloseComponent();
        }
        [Parameter]
        public IStringLocalizer Localizer { get; set; }

        [Parameter]
        public string Name { get; set; }
        [Parameter]
        public string Title { get; set; }
        [Parameter]
        public string DisplayFormat { get; set; }
        [Parameter]
        public string Description { get; set; }
        [Parameter]
        public TextAlign? TextAlign { get; set; }
        /// <summary>
        /// Wraps a bare format in the composite form the grid expects. For example, "D5" becomes
        /// "{0:D5}", so 42 shows as 00042.
        /// </summary>
        private string GetDisplayFormat()
        {
            // Empty and null both return null, so no format is applied.
            if (string.IsNullOrEmpty(DisplayFormat)) return null;            
            return $"{{0:{DisplayFormat}}}";
        }
        [Inject] private TelerikTextAlignConverter _telerikTextAlignConverter { get; set; }
        [Inject] private NavigationHistory _navigationHistory { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private ISnackbar _snackbar { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
        [Inject] private ClientNavigationUrls _clientUrls { get; set; }
        [Inject] private IAppStateManager _appStateManager { get; set; }
    }
}
