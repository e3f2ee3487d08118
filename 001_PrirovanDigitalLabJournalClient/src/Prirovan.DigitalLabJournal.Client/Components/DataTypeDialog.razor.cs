/*
 * Lets the user pick a data type for a journal version column in a MudBlazor dialog and returns
 * the picked item. The static Create methods pack the preselected id and journal name into dialog
 * parameters, show the dialog through IDialogService and turn its result into a DataTypeResponse
 * or null. On initialization the component loads every data type through the data type manager,
 * using the token supplied by CancelableComponent, and resolves the preselected item by id. A row
 * chosen in the table goes through the SelectedDataType setter, which updates the id, notifies the
 * parent and closes the dialog at once. Picking a row therefore is the submit action, and the only
 * button is Cancel.
 */
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.DataTypes;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;

namespace Prirovan.DigitalLabJournal.Client.Components;

public class DataTypeDialog : CancelableComponent
{
    /// <summary>
    /// Added as a valueless attribute on the wrapper divs, so CSS selectors that target this
    /// attribute name match the markup this class renders itself.
    /// </summary>
    private const string CssScope = "b-foumuuts0i";

    /// <summary>
    /// MudBlazor cascades this when the component is opened through IDialogService, as Create does.
    /// Cancel and Submit both need it.
    /// </summary>
    [CascadingParameter] private MudDialogInstance? MudDialog { get; set; }

    /// <summary>
    /// Id to preselect. OnInitializedAsync matches it against the loaded list, so a null or unknown
    /// id leaves no row selected.
    /// </summary>
    [Parameter] public Guid? SelectedDataTypeId { get; set; } = default!;
    [Parameter] public EventCallback<Guid> SelectedDataTypeIdChanged { get; set; }
    [Parameter] public string? JournalName { get; set; } = default!;

    [Inject] private DataTypesManager _dataTypeManager { get; set; } = default!;
    [Inject] private IStringLocalizer<DataTypeDialog> _localizer { get; set; } = default!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager? _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService? _dialogService { get; set; } = default!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = default!;

    [Inject] private IAppStateManager _appStateManager { get; set; } = default!;

    /// <summary>
    /// Starts as an empty list so that the first render, which can run before GetAll completes,
    /// hands the table an empty collection rather than null.
    /// </summary>
    private IReadOnlyList<DataTypeResponse> _dataTypes = new List<DataTypeResponse>();
    private DataTypeResponse? _selectedDataType;

    /// <summary>
    /// The render tree is built by hand. Blazor's diffing matches frames between renders by these
    /// sequence numbers, so each call site must keep its own fixed, distinct number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, CssScope);
        builder.OpenComponent<MudBlazor.MudDialog>(2);
        builder.AddComponentParameter(3, "DefaultFocus", DefaultFocus.Element);
        // The title holds two lines: the journal icon with the journal name, then the localized
        // instruction.
        builder.AddAttribute(4, "TitleContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.OpenComponent<MudText>(5);
            titleBuilder.AddComponentParameter(6, "Typo", Typo.h5);
            titleBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.OpenComponent<MudIcon>(8);
                textBuilder.AddComponentParameter(9, "Icon", DrasalixIcons.Journal);
                textBuilder.AddComponentParameter(10, "Class", "mb-n1");
                textBuilder.CloseComponent();
                textBuilder.AddMarkupContent(11, " ");
                textBuilder.AddContent(12, JournalName);
            }));
            titleBuilder.CloseComponent();

            titleBuilder.OpenComponent<MudText>(14);
            titleBuilder.AddComponentParameter(15, "Typo", Typo.h6);
            titleBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(17, _localizer["Please choose one of these datatypes for the journal version column"].Value);
            }));
            titleBuilder.CloseComponent();
        }));
        builder.AddAttribute(18, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenElement(19, "div");
            contentBuilder.AddAttribute(20, "class", "dataTypeTable-container");
            contentBuilder.AddAttribute(21, CssScope);
            contentBuilder.OpenComponent<DataTypeTable>(22);
            contentBuilder.AddComponentParameter(23, "DataTypes", _dataTypes);
            contentBuilder.AddComponentParameter(24, "SelectedDataType", SelectedDataType);
            // The table's selection callback writes through the SelectedDataType property, so one
            // click both records the choice and closes the dialog.
            contentBuilder.AddComponentParameter(25, "SelectedDataTypeChanged",
                EventCallback.Factory.Create<DataTypeResponse>(this, (DataTypeResponse value) =>
                {
                    SelectedDataType = value;
                }));
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();

            // The footer holds only a Cancel button, because choosing a row already submits.
            contentBuilder.OpenElement(27, "div");
            contentBuilder.AddAttribute(28, "class", "mt-4 mb-2");
            contentBuilder.AddAttribute(29, CssScope);
            contentBuilder.OpenComponent<MudButton>(30);
            contentBuilder.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            contentBuilder.AddComponentParameter(32, "Size", Size.Small);
            contentBuilder.AddComponentParameter(33, "Variant", Variant.Filled);
            contentBuilder.AddComponentParameter(34, "Color", Color.Default);
            contentBuilder.AddComponentParameter(35, "FullWidth", true);
            contentBuilder.AddAttribute(36, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.OpenComponent<MudText>(37);
                buttonBuilder.AddAttribute(38, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(39, _localizer["Cancel"].Value);
                }));
                buttonBuilder.CloseComponent();
            }));
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // The base initialization runs first, so CancelableComponent's own setup is done before
        // its CancellationToken is passed to the fetch.
        await base.OnInitializedAsync();

        _dataTypes = await _dataTypeManager.GetAll(CancellationToken);

        // FirstOrDefault gives null when SelectedDataTypeId is null or matches no loaded Id.
        _selectedDataType = _dataTypes.FirstOrDefault(dt => dt.Id == SelectedDataTypeId);
    }

    /// <summary>
    /// The setter stores the item and copies its Id into SelectedDataTypeId. It raises
    /// SelectedDataTypeIdChanged on the renderer's context through InvokeAsync without awaiting it,
    /// then calls Submit so the dialog closes with the new item.
    /// </summary>
    private DataTypeResponse? SelectedDataType
    {
        get => _selectedDataType;
        set
        {
            _selectedDataType = value!;
            SelectedDataTypeId = value.Id;
            _ = InvokeAsync(() => SelectedDataTypeIdChanged.InvokeAsync(value.Id));
            Submit();
        }
    }

    private void Cancel()
    {
        MudDialog!.Cancel();
    }

    private void Submit()
    {
        MudDialog!.Close<DataTypeResponse>(_selectedDataType);
    }

    /// <summary>
    /// Convenience overload that takes the dialog options from the GetDefaultDialogOption
    /// extension.
    /// </summary>
    public static async Task<DataTypeResponse?> Create(IDialogService dialogService, Guid? selectedDataTypeId,
        string journalName)
    {
        var dialogOptions = dialogService!.GetDefaultDialogOption();
        return await Create(dialogService, selectedDataTypeId, journalName, dialogOptions);
    }

    /// <summary>
    /// Awaits the dialog's result. A canceled dialog or null data gives null; otherwise Data is
    /// cast with as, so data of any other type also comes back as null.
    /// </summary>
    public static async Task<DataTypeResponse?> Create(IDialogService? dialogService, Guid? selectedDataTypeId,
        string journalName, DialogOptions options)
    {
        var parameters = GetDialogParameter(selectedDataTypeId, journalName);
        var dialog = await dialogService!.ShowAsync<DataTypeDialog>(string.Empty, parameters, options);

        var result = await dialog.Result;

        if (result.Canceled || result.Data is null)
        {
            return null;
        }

        return result.Data as DataTypeResponse;
    }

    /// <summary>
    /// The lambda-based Add ties each value to its parameter property by expression rather than by
    /// a string name.
    /// </summary>
    private static DialogParameters<DataTypeDialog> GetDialogParameter(Guid? selectedDataTypeId, string? journalName)
    {
        var parameter = new DialogParameters<DataTypeDialog>();
        parameter.Add(x => x.SelectedDataTypeId, selectedDataTypeId);
        parameter.Add(x => x.JournalName, journalName);
        return parameter;
    }
}
