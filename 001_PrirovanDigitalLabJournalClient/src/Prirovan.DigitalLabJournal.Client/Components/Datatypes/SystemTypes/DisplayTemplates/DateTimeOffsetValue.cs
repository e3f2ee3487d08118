/*
 * Adds a grid column whose field, title, description and alignment all come from parameters, and
 * whose cells show a date with hours and minutes. The header puts the title in bold and, when
 * Description is non-empty, adds a localized line below it. GetValue looks up each row, which must
 * be a string-keyed dictionary, under Name and parses whatever is stored there. The cell is
 * formatted with DisplayFormat when given, otherwise with a day.month.two-digit-year pattern plus
 * 24-hour time. A missing or null value renders "---".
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
    public class DateTimeOffsetValue: ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<GridColumn>(0);
            // The same Name is the Telerik Field and the key GetValue reads, so the column and the
            // cell lookup stay tied together.
            __builder.AddComponentParameter(1, "Field", Name);
            __builder.AddComponentParameter(2, "Title", Title);
            // The nullable application alignment is passed through the injected converter before
            // it reaches Telerik.
            __builder.AddComponentParameter(3, "TextAlign", (Nullable<ColumnTextAlign>)(_telerikTextAlignConverter.GetTelerikTextAlign(TextAlign)));
            __builder.AddComponentParameter(4, "FieldType", (Type)(typeof(DateTimeOffset)));
            __builder.AddAttribute(5, "HeaderTemplate", (RenderFragment)((__builder2) => {
                __builder2.OpenElement(6, "strong");
                __builder2.AddContent(7, Title);
                __builder2.CloseElement();
                if (!string.IsNullOrEmpty(Description))
                {
                    __builder2.AddMarkupContent(8, "<br>\r\n            ");
                    __builder2.OpenElement(9, "span");
                    // The description is used as a localization key; the title above it is not
                    // localized.
                    __builder2.AddContent(10, Localizer[Description]);
                    __builder2.CloseElement();
                }
            }
            ));
            // Runs once per row, with the row object as context.
            __builder.AddAttribute(11, "Template", (RenderFragment<object>)((context) => (__builder2) => {
                var value = GetValue(context);
                if (value != null)
                {
                    if (!string.IsNullOrEmpty(DisplayFormat))
                    {
                        // The offset is dropped via .DateTime before formatting, so the displayed
                        // clock time is the stored one.
                        __builder2.AddContent(12, value.Value.DateTime.ToString(DisplayFormat));

                    } else {
                        // Uses HH, so hours run 00 to 23; the quoted dots and colon stay literal
                        // in every culture.
                        __builder2.AddContent(13, value.Value.DateTime.ToString("dd'.'MM'.'yy HH':'mm"));
                    }
                }
                else
                {
                    __builder2.AddMarkupContent(14, "<span>---</span>");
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
        public string DisplayFormat { get; set; }
        [Parameter]
        public TextAlign? TextAlign { get; set; }
        private DateTimeOffset? GetValue(object context)
        {
            object value;
            // Throws if the row is not a Dictionary<string, object>.
            var valueExist = ((System.Collections.Generic.Dictionary<string, object>)context).TryGetValue(Name, out value);
            if (valueExist)
            {
                // A null under the key yields the placeholder instead of failing in Parse.
                if (value == null)
                {
                    return null;
                }
                // The round trip through ToString lets string values work, but it depends on the
                // current culture. A value whose text form cannot be parsed throws here during
                // render.
                return DateTimeOffset.Parse(value.ToString());
            }
            return null;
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
