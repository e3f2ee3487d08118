/*
 * Defines a grid column for a yes/no field whose rows are string-keyed dictionaries.
 * BuildRenderTree passes the Telerik GridColumn the field name, the title and a converted
 * alignment. It then adds a header template with the bold title and an optional localized
 * description, and a cell template. The cell template reads the row's value through GetValue and
 * prints the localized Yes or No, or three dashes when there is no value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Telerik.Blazor.Components;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Enums;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Components.Datatypes.SystemTypes.DisplayTemplates
{
    public class BoolValue : ComponentBase
    {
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
        [Inject]
        private TelerikTextAlignConverter _telerikTextAlignConverter { get; set; }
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
            builder.AddComponentParameter(1, "Field", Name);
            builder.AddComponentParameter(2, "Title", Title);
            // The app's TextAlign, which may be null, is translated into the Telerik column
            // alignment by the injected converter before it reaches the grid.
            builder.AddComponentParameter(3, "TextAlign", _telerikTextAlignConverter.GetTelerikTextAlign(TextAlign));
            builder.AddComponentParameter(4, "FieldType", typeof(int));
            builder.AddAttribute(5, "HeaderTemplate", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenElement(6, "strong");
                headerBuilder.AddContent(7, Title);
                headerBuilder.CloseElement();
                // The line break and description span are added only for a non-empty Description,
                // and the description text is itself used as the localizer key.
                if(!string.IsNullOrEmpty(Description))
                {
                    headerBuilder.AddMarkupContent(8, "<br>");
                    headerBuilder.OpenElement(9, "span");
                    headerBuilder.AddContent(10, Localizer[Description].Value);
                    headerBuilder.CloseElement();
                }
            }));
            // The grid hands each row object to this template. The Yes and No branches use
            // separate sequence numbers, 12 and 13, so Blazor's diff treats a switch between them
            // as different content.
            builder.AddAttribute(11, "Template", (RenderFragment<object>)(context => templateBuilder =>
            {
                var value = GetValue(context);
                if(value.HasValue)
                {
                    if(value.Value)
                        templateBuilder.AddContent(12, Localizer["Yes"].Value);
                    else
                        templateBuilder.AddContent(13, Localizer["No"].Value);
                }
                else
                {
                    templateBuilder.AddContent(14, "---");
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Casts the row to a string-keyed dictionary, so a row of any other type throws. A missing
        /// key or a null entry gives null. Any other value's text goes through bool.Parse, so true
        /// or "True" gives true, and text other than true or false in any case makes it throw.
        /// </summary>
        private bool? GetValue(object context)
        {
            return ((Dictionary<string, object>)context).TryGetValue(Name, out var value) ? value == null ? (bool?)null : bool.Parse(value.ToString()) : null;
        }
    }
}
