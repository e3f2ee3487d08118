/*
 * Adds a Telerik grid column for a string field bound to Name, with the title in bold and, when
 * Description is non-empty, a localized description on the next line. Alignment goes through the
 * injected converter. With no cell template or display format, the grid shows each value as it is
 * stored.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Enums;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace Prirovan.DigitalLabJournal.Client.Components.Datatypes.SystemTypes.DisplayTemplates
{
    public class StringValue: ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<GridColumn>(0);
            __builder.AddComponentParameter(1, "Field", Name);
            __builder.AddComponentParameter(2, "Title", Title);
            // The parameter is nullable; the converter decides what a missing alignment becomes
            // for Telerik.
            __builder.AddComponentParameter(3, "TextAlign", (Nullable<ColumnTextAlign>)(_telerikTextAlignConverter.GetTelerikTextAlign(TextAlign)));
            // Declares the column's type as string to the grid.
            __builder.AddComponentParameter(4, "FieldType", (Type)(typeof(string)));
            __builder.AddAttribute(5, "HeaderTemplate", (RenderFragment)((__builder2) => {
                __builder2.OpenElement(6, "strong");
                __builder2.AddContent(7, Title);
                __builder2.CloseElement();
                if (!string.IsNullOrEmpty(Description)) {
                    __builder2.AddMarkupContent(8, "<br>\r\n            ");
                    __builder2.OpenElement(9, "span");
                    // Description is a localization key; Title is rendered untranslated.
                    __builder2.AddContent(10, this.Localizer[Description]);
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
        public string Description { get; set; }
        [Parameter]
        public TextAlign? TextAlign { get; set; }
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
