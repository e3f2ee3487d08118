/*
 * Renders one value editor chosen by the column's primitive data type and passes it the localizer,
 * the column, the row's current value and the add-mode flag. When that editor reports a new value,
 * HandleOnValueChanged writes it into the shared Row object and raises RowChanged with that same
 * object. Rendering also captures a reference to the editor it created, and ResetToDefaultValue
 * uses that reference to reset the editor. ResetToDefaultValue therefore only works after a render
 * has produced the editor for the current data type. An unhandled data type throws both when
 * rendering and when resetting.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.CompilerServices;
using System;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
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
using Prirovan.DigitalLabJournal.Application.JournalRows.RowValueApi;
using Prirovan.DigitalLabJournal.Client.Components.Datatypes.SystemTypes.EditorTemplates;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.CrossCutting.Exceptions;
using Prirovan.DigitalLabJournal.CrossCutting.Extensions;
namespace Prirovan.DigitalLabJournal.Client.Components.Datatypes;

public class AddPrimitiveDataType : ComponentBase
{
    [Parameter]
    public IStringLocalizer Localizer { get; set; } = default!;

    [Parameter]
    public JournalColumnResponse Column { get; set; } = default!;

    [Parameter]
    public RowValueApiRequest Row { get; set; } = default!;

    /// <summary>
    /// Notes: The type that the EventCallback<RowValueApiRequest> expects must match the RowChanged EventCallback that will be passed into the component wrapping the value.
    /// Changes the 'value' field of the entries. (still a RowValueApiRequest)
    /// </summary>
    [Parameter]
    public EventCallback<RowValueApiRequest> RowChanged { get; set; }

    /// <summary>
    /// Notes: is passed down to the AddXValue components so that they can adjust their behaviours depending on if the user is adding a datatype or editing an entry with a datatype.
    /// </summary>
    [Parameter]
    public bool AddMode { get; set; }

    /// <summary>
    /// Only the field for the rendered data type is assigned, by the reference capture during
    /// rendering; the others keep their default null, so calling the wrong one throws
    /// NullReferenceException.
    /// </summary>
    private AddBoolValue _addBoolValueRef = default!;
    private AddIntValue _addIntValueRef = default!;
    private AddStringValue _addStringValueRef = default!;
    private AddDecimalValue _addDecimalValueRef = default!;
    private AddDateOnlyOffsetValue _addDateOnlyOffsetValueRef = default!;
    private AddDateTimeOffsetValue _addDateTimeOffsetValueRef = default!;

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

    /// <summary>
    /// Row is changed in place before the callback fires, so the caller's RowValueApiRequest
    /// already holds the new value even if no RowChanged handler is bound; invoking an unbound
    /// EventCallback just completes.
    /// </summary>
    private async Task HandleOnValueChanged(object newValue)
    {
        Row.Value = newValue;
        await RowChanged.InvokeAsync(Row);
    }

    /// <summary>
    /// Picks the editor by the same switch as rendering, so the column's data type must not have
    /// changed since the last render; before the first render the reference is still null and the
    /// call throws.
    /// </summary>
    public void ResetToDefaultValue()
    {
        switch (Column.DataType.PrimitiveDataType)
        {
            case PrimitiveDataType.Boolean:
                _addBoolValueRef.ResetToDefaultValue();
                break;
            case PrimitiveDataType.Integer:
                _addIntValueRef.ResetToDefaultValue();
                break;
            case PrimitiveDataType.String:
                _addStringValueRef.ResetToDefaultValue();
                break;
            case PrimitiveDataType.Decimal:
                _addDecimalValueRef.ResetToDefaultValue();
                break;
            case PrimitiveDataType.DateOnlyOffset:
                _addDateOnlyOffsetValueRef.ResetToDefaultValue();
                break;
            case PrimitiveDataType.DateTimeOffset:
                _addDateTimeOffsetValueRef.ResetToDefaultValue();
                break;
            // Any enum value outside the six handled cases ends up here, reporting the property
            // name and the offending value.
            default:
                throw new PrimitiveDataTypeOutOfRangeException(nameof(Column.DataType.PrimitiveDataType), Column.DataType.PrimitiveDataType);
        }
    }

    /// <summary>
    /// Every branch renders exactly one editor with the same five parameters; each branch uses its
    /// own range of sequence numbers (0–6, 7–13, up to 35–41), so frames from different branches
    /// are never matched against each other when the data type changes.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        switch (Column.DataType.PrimitiveDataType) {
    case PrimitiveDataType.Boolean:
        __builder.OpenComponent<AddBoolValue>(0);
        __builder.AddComponentParameter(1, "Localizer", (System.Object)(@Localizer));
        __builder.AddComponentParameter(2, "Column", (System.Object)(@Column));
        // The row value is passed as a plain object without conversion; it is up to the editor to
        // interpret it for its type.
        __builder.AddComponentParameter(3, "Value", (System.Object)(@Row.Value));
        // The callback is created with this component as receiver, so after HandleOnValueChanged
        // finishes this component re-renders and the editor receives the updated Row.Value as its
        // Value parameter.
        __builder.AddComponentParameter(4, "ValueChanged", (System.Object)(@EventCallback.Factory.Create<System.Object>(this, HandleOnValueChanged)));
        __builder.AddComponentParameter(5, "AddMode", (System.Object)(@AddMode));
        // The capture runs when the editor instance is attached, so the field is only usable after
        // rendering.
        __builder.AddComponentReferenceCapture(6, (__value) => {
            _addBoolValueRef = (AddBoolValue)__value;
        }
        );
        __builder.CloseComponent();
        break;
    case PrimitiveDataType.Integer:
        __builder.OpenComponent<AddIntValue>(7);
        __builder.AddComponentParameter(8, "Localizer", (System.Object)(@Localizer));
        __builder.AddComponentParameter(9, "Column", (System.Object)(@Column));
        __builder.AddComponentParameter(10, "Value", (System.Object)(@Row.Value));
        __builder.AddComponentParameter(11, "ValueChanged", (System.Object)(@EventCallback.Factory.Create<System.Object>(this, HandleOnValueChanged)));
        __builder.AddComponentParameter(12, "AddMode", (System.Object)(@AddMode));
        __builder.AddComponentReferenceCapture(13, (__value) => {
            _addIntValueRef = (AddIntValue)__value;
        }
        );
        __builder.CloseComponent();
        break;
    case PrimitiveDataType.String:
        __builder.OpenComponent<AddStringValue>(14);
        __builder.AddComponentParameter(15, "Localizer", (System.Object)(@Localizer));
        __builder.AddComponentParameter(16, "Column", (System.Object)(@Column));
        __builder.AddComponentParameter(17, "Value", (System.Object)(@Row.Value));
        __builder.AddComponentParameter(18, "ValueChanged", (System.Object)(@EventCallback.Factory.Create<System.Object>(this, HandleOnValueChanged)));
        __builder.AddComponentParameter(19, "AddMode", (System.Object)(@AddMode));
        __builder.AddComponentReferenceCapture(20, (__value) => {
            _addStringValueRef = (AddStringValue)__value;
        }
        );
        __builder.CloseComponent();
        break;
    case PrimitiveDataType.Decimal:
        __builder.OpenComponent<AddDecimalValue>(21);
        __builder.AddComponentParameter(22, "Localizer", (System.Object)(@Localizer));
        __builder.AddComponentParameter(23, "Column", (System.Object)(@Column));
        __builder.AddComponentParameter(24, "Value", (System.Object)(@Row.Value));
        __builder.AddComponentParameter(25, "ValueChanged", (System.Object)(@EventCallback.Factory.Create<System.Object>(this, HandleOnValueChanged)));
        __builder.AddComponentParameter(26, "AddMode", (System.Object)(@AddMode));
        __builder.AddComponentReferenceCapture(27, (__value) => {
            _addDecimalValueRef = (AddDecimalValue)__value;
        }
        );
        __builder.CloseComponent();
        break;
    case PrimitiveDataType.DateOnlyOffset:
        __builder.OpenComponent<AddDateOnlyOffsetValue>(28);
        __builder.AddComponentParameter(29, "Localizer", (System.Object)(@Localizer));
        __builder.AddComponentParameter(30, "Column", (System.Object)(@Column));
        __builder.AddComponentParameter(31, "Value", (System.Object)(@Row.Value));
        __builder.AddComponentParameter(32, "ValueChanged", (System.Object)(@EventCallback.Factory.Create<System.Object>(this, HandleOnValueChanged)));
        __builder.AddComponentParameter(33, "AddMode", (System.Object)(@AddMode));
        __builder.AddComponentReferenceCapture(34, (__value) => {
            _addDateOnlyOffsetValueRef = (AddDateOnlyOffsetValue)__value;
        }
        );
        __builder.CloseComponent();
        break;
    case PrimitiveDataType.DateTimeOffset:
        __builder.OpenComponent<AddDateTimeOffsetValue>(35);
        __builder.AddComponentParameter(36, "Localizer", (System.Object)(@Localizer));
        __builder.AddComponentParameter(37, "Column", (System.Object)(@Column));
        __builder.AddComponentParameter(38, "Value", (System.Object)(@Row.Value));
        __builder.AddComponentParameter(39, "ValueChanged", (System.Object)(@EventCallback.Factory.Create<System.Object>(this, HandleOnValueChanged)));
        __builder.AddComponentParameter(40, "AddMode", (System.Object)(@AddMode));
        __builder.AddComponentReferenceCapture(41, (__value) => {
            _addDateTimeOffsetValueRef = (AddDateTimeOffsetValue)__value;
        }
        );
        __builder.CloseComponent();
        break;
    default:
        // Throwing here fails the whole render, so a column with an unsupported type cannot be
        // displayed at all.
        throw new PrimitiveDataTypeOutOfRangeException(nameof(Column.DataType.PrimitiveDataType), Column.DataType.PrimitiveDataType);
}
    }
}
