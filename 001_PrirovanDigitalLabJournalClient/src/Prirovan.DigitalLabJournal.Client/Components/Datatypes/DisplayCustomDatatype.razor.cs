/*
 * Describes one Telerik grid column for a journal column: the field is bound to the column name,
 * the title and header are localized, and the alignment and field type come from the column. Each
 * cell looks up its value by column name in the row's dictionary and applies the column's display
 * format when there is one. It then appends the unit with a leading space. A missing or null value
 * shows as "---".
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.CompilerServices;
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions;
using Prirovan.DigitalLabJournal.Application.Enums;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Components.Datatypes;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;
using _Imports = Prirovan.DigitalLabJournal.Client._Imports;
using MudBlazor;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.CrossCutting.Exceptions;
using Prirovan.DigitalLabJournal.CrossCutting.Extensions;
namespace Prirovan.DigitalLabJournal.Client.Components.Datatypes;

public class DisplayCustomDatatype : ComponentBase
{
    [Parameter]
    public IStringLocalizer Localizer { get; set; } = default!;

    [Parameter]
    public JournalColumnResponse Column { get; set; } = default!;

    /// <summary>
    /// The grid row item must be a Dictionary&lt;string, object&gt;, or the cast throws
    /// InvalidCastException; a missing key gives null through GetValueOrDefault, which the cell
    /// template shows as "---".
    /// </summary>
    private object GetValue(object context)
    {
        Dictionary<string, object> dict = (Dictionary<string, object>)context;

        return dict.GetValueOrDefault(Column.Name);
    }

    /// <summary>
    /// For example, Unit "mg" gives " mg", so 12.5 displays as "12.5 mg"; a null or empty unit
    /// gives no trailing space.
    /// </summary>
    private string GetUnit()
    {
        if (string.IsNullOrEmpty(Column.DataType.Unit))
        {
            return string.Empty;
        }

        return " " + Column.DataType.Unit;
    }

    /// <summary>
    /// Turns a bare format into a composite placeholder: "N2" becomes "{0:N2}", so formatting
    /// 3.14159 yields "3.14" in the current culture; null signals the template to fall back to
    /// plain interpolation.
    /// </summary>
    private string? GetDisplayFormat()
    {
        if (string.IsNullOrEmpty(Column.GetDisplayFormat()))
        {
            return null;
        }

        return "{0:" + Column.GetDisplayFormat() + "}";
    }

    [Inject]
    private TelerikTextAlignConverter _telerikTextAlignConverter { get; set; } = default!;

    [Inject]
    private NavigationHistory _navigationHistory { get; set; } = default!;

    [Inject]
    private NavigationManager _navigationManager { get; set; } = default!;

    [Inject]
    private ISnackbar _snackbar { get; set; } = default!;

    [Inject]
    private IDialogService _dialogService { get; set; } = default!;

    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; } = default!;

    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; } = default!;

    [Inject]
    private IAppStateManager _appStateManager { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenComponent<GridColumn>(0);
        __builder.AddComponentParameter(1, "Field", (System.Object)(@Column.Name));
        // The column name serves as the localization key; when the localizer has no entry, the
        // resulting string is the key itself.
        __builder.AddComponentParameter(2, "Title", (System.Object)((string)Localizer[Column.Name]));
        __builder.AddComponentParameter(3, "TextAlign", (System.Object)(_telerikTextAlignConverter.GetTelerikTextAlign(Column.GetTextAlign())));
        __builder.AddComponentParameter(4, "FieldType", (System.Object)(@Column.DataType.GetFieldType()));
        // The header shows the localized name in bold and, only when a description exists, a
        // second line with the description, which is also used as a localization key.
        __builder.AddAttribute(5, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenElement(6, "span");
            __builder2.OpenElement(7, "strong");
            __builder2.AddContent(8, (string)Localizer[Column.Name]);
            __builder2.CloseElement();
            __builder2.CloseElement();
    if (!string.IsNullOrEmpty(Column.Description))
    {
        __builder2.AddMarkupContent(9, "<br>\r\n            ");
        __builder2.OpenElement(10, "span");
        __builder2.AddContent(11, (string)Localizer[Column.Description]);
        __builder2.CloseElement();
    }
        }
        )
        );
        // Runs once per cell, with context being that row's data item.
        __builder.AddAttribute(12, "Template", (Microsoft.AspNetCore.Components.RenderFragment<System.Object>)((context) => (__builder2) => {
            object value = GetValue(context);

            if (value != null)
            {
                string? displayFormat = GetDisplayFormat();

                if (!string.IsNullOrEmpty(displayFormat))
                {
                    // string.Format uses the current culture, so decimal separators and date
                    // layouts follow the user's locale.
                    string formattedValue = string.Format(displayFormat, value);
                    __builder2.AddContent(13, formattedValue + GetUnit());
                }
                else
                {
                    __builder2.AddContent(14, $"{value}{GetUnit()}");
                }
            }
            else
            {
                // Shown both for a missing key and for a stored null value.
                __builder2.AddMarkupContent(15, "<span>---</span>");
            }
        }
        ));
        __builder.CloseComponent();
    }
}
