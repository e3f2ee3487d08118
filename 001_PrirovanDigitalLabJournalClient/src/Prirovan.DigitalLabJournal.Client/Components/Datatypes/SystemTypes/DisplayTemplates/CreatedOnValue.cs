/*
 * Adds a grid column bound to the fixed "CreatedOn" field of each row. Both the bold header and
 * the column title come from Localizer under the same key, so Localizer must be set before the
 * first render. The cell template calls GetValue, which reads the row as a string-keyed
 * dictionary. It shows the date with time and weekday, or a "---" placeholder when the key is
 * missing.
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
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Client.Components.Datatypes.SystemTypes.DisplayTemplates;

public class CreatedOnValue : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<GridColumn>(0);
        __builder.AddComponentParameter(1, "Field", "CreatedOn");
        __builder.AddComponentParameter(2, "Title", (string)(Localizer["Created on"]));
        // Passes the enum's default (zero) member, not null, so this column never takes its
        // alignment from a parameter.
        __builder.AddComponentParameter(3, "TextAlign", (Nullable<ColumnTextAlign>)((Nullable<ColumnTextAlign>)default(ColumnTextAlign)));
        __builder.AddComponentParameter(4, "FieldType", (Type)(typeof(DateTimeOffset)));
        __builder.AddAttribute(5, "HeaderTemplate", (RenderFragment)((__builder2) => {
            __builder2.OpenElement(6, "strong");
            __builder2.AddContent(7, Localizer["Created on"]);
            __builder2.CloseElement();
        }
        ));
        // The grid calls this template once per row with that row as context; GetValue does the
        // lookup and cast.
        __builder.AddAttribute(8, "Template", (RenderFragment<object>)((context) => (__builder2) => {
            var value = GetValue(context);
            if (value != null)
            {
                // The quoted separators are literal, so a value prints in the shape "dd.MM.yy
                // HH:mm, ddd" whatever the culture. The weekday abbreviation still follows the
                // current culture. Taking .DateTime drops the offset, so the clock time shown is
                // the stored one, not one converted to local time.
                __builder2.AddContent(9, value.Value.DateTime.ToString("dd'.'MM'.'yy HH':'mm', 'ddd"));
            }
            else
            {
                __builder2.AddMarkupContent(10, "<span>---</span>");
            }
        }
        ));
        __builder.CloseComponent();
    }
    [Parameter]
    public IStringLocalizer Localizer { get; set; }
    private DateTimeOffset? GetValue(object context)
    {
        object value;
        // The row must be a Dictionary<string, object>; any other row type makes this cast throw.
        var valueExist = ((System.Collections.Generic.Dictionary<string, object>)context).TryGetValue("CreatedOn", out value);
        if (valueExist)
        {
            // This is an unboxing cast, not a parse, so the stored value must already be a boxed
            // DateTimeOffset. A null or any other type under the key makes it throw.
            return (DateTimeOffset)value;
        }
        return null;
    }
    [Inject] private NavigationHistory _navigationHistory { get; set; }
    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private ISnackbar _snackbar { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject] private ClientNavigationUrls _clientUrls { get; set; }
    [Inject] private IAppStateManager _appStateManager { get; set; }
}
