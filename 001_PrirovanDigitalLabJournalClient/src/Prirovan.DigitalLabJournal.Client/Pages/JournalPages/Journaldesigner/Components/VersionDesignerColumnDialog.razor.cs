/*
 * Shows VersionDesignerColumnForm inside a MudBlazor dialog to edit a ColumnApiRequest, passing
 * the DeleteMode and EditMode flags through to the form. Callers await the static Create, which
 * builds typed dialog parameters, opens the dialog through IDialogService and waits on its result.
 * The form reports edits through ColumnApiRequestChanged, which replaces this component's
 * ColumnApiRequest. A valid submit closes the dialog with that request as Ok data, and cancel
 * closes it without data, which Create turns into null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;


namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components;

public class VersionDesignerColumnDialog : ComponentBase
{
    [Inject] private NavigationHistory _navigationHistory { get; set; }

    [Inject] private NavigationManager _navigationManager { get; set; }

    [Inject] private ISnackbar _snackbar { get; set; }

    [Inject] private IDialogService _dialogService { get; set; }

    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }

    [Inject] private ClientNavigationUrls _clientUrls { get; set; }

    [Inject] private IAppStateManager _appStateManager { get; set; }

    /// <summary>
    /// Supplied by the dialog host that ShowAsync creates. OnValidSubmit and OnCancelClick close
    /// the dialog through it.
    /// </summary>
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
    
    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public ColumnApiRequest ColumnApiRequest { get; set; } = new ColumnApiRequest { SortOrder = 1 };

    [Parameter]
    public IEnumerable<DataTypeResponse> DataTypes { get; set; }


    [Parameter]
    public bool DeleteMode { get; set; }


    [Parameter]
    public bool EditMode { get; set; }


    [Parameter]
    public IStringLocalizer Localizer { get; set; }


    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudDialog>(0);
        __builder.AddAttribute(1, "DefaultFocus", global::MudBlazor.DefaultFocus.Element);
        __builder.AddAttribute(2, "TitleContent", (RenderFragment)((__builder2) => {
            __builder2.OpenComponent<MudText>(3);
            __builder2.AddAttribute(4, "Typo", global::MudBlazor.Typo.h5);
            __builder2.AddAttribute(5, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.AddContent(6, Title);
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.AddAttribute(7, "DialogContent", (RenderFragment)((__builder2) => {
            __builder2.OpenComponent<VersionDesignerColumnForm>(8);
            __builder2.AddAttribute(9, "DeleteMode", DeleteMode);
            __builder2.AddAttribute(10, "EditMode", EditMode);
            __builder2.AddAttribute(11, "DataTypes", DataTypes);
            __builder2.AddAttribute(12, "OnValidSubmit", EventCallback.Factory.Create(this, OnValidSubmit));
            __builder2.AddAttribute(13, "OnCancelClick", EventCallback.Factory.Create(this, OnCancelClick));
            __builder2.AddAttribute(14, "Localizer", Localizer);
            __builder2.AddAttribute(15, "ColumnApiRequest", ColumnApiRequest);
            __builder2.AddAttribute(16, "ColumnApiRequestChanged", EventCallback.Factory.Create<ColumnApiRequest>(this, (ColumnApiRequest __value) => { ColumnApiRequest = __value; }));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }


    /// <summary>
    /// Returns the current ColumnApiRequest as the Ok data. This may be the instance the form
    /// replaced via ColumnApiRequestChanged rather than the one passed in.
    /// </summary>
    public void OnValidSubmit()
    {
        MudDialog.Close(DialogResult.Ok(ColumnApiRequest));
    }

  

    /// <summary>
    /// Marks the result as Canceled, which Create maps to null.
    /// </summary>
    private void OnCancelClick()
    {
        MudDialog.Cancel();
    }


    /// <summary>
    /// Uses the options from the GetDefaultDialogOption extension, then defers to the overload
    /// below.
    /// </summary>
    public static async Task<ColumnApiRequest?> Create(IDialogService dialogService, IStringLocalizer localizer, string title, IEnumerable<DataTypeResponse> dataTypes, ColumnApiRequest columnApiRequest, bool deleteMode, bool editMode)
    {
        var options = dialogService.GetDefaultDialogOption();

        return await Create(dialogService, localizer, title, dataTypes, columnApiRequest, deleteMode, editMode, options);
    }

    /// <summary>
    /// Returns null when the dialog is cancelled or closes without data. Otherwise it returns the
    /// data cast with 'as', which also yields null if the data is not a ColumnApiRequest.
    /// </summary>
    public static async Task<ColumnApiRequest?> Create(IDialogService dialogService, IStringLocalizer localizer, string title, IEnumerable<DataTypeResponse> dataTypes, ColumnApiRequest columnApiRequest, bool deleteMode, bool editMode, DialogOptions options)
    {
        var parameters = GetDialogParameter(localizer, title, dataTypes, columnApiRequest, deleteMode, editMode);

        // The host title is left empty because the heading is rendered from the Title parameter
        // inside TitleContent.
        var dialog = await dialogService.ShowAsync<VersionDesignerColumnDialog>(string.Empty, parameters, options);

        var result = await dialog.Result;

        if (result.Canceled || result.Data == null) return null;

        return result.Data as ColumnApiRequest;
    }

    private static DialogParameters<VersionDesignerColumnDialog> GetDialogParameter(IStringLocalizer localizer, string title, IEnumerable<DataTypeResponse> dataTypes, ColumnApiRequest columnApiRequest, bool deleteMode, bool editMode)
    {
        var parameters = new DialogParameters<VersionDesignerColumnDialog> {
            { x => x.Localizer, localizer },
            { x => x.Title, title },
            { x => x.DataTypes, dataTypes },
            { x => x.DeleteMode, deleteMode },
            { x => x.EditMode, editMode }
        };

        // Skipping null keeps the component's default request rather than setting the parameter to
        // null.
        if (columnApiRequest != null) parameters.Add(x => x.ColumnApiRequest, columnApiRequest);

        return parameters;
    }
}
