/*
 * Renders a form for adding one journal row, with one input field per column of the active version
 * in SortOrder, followed by an Add button. OnInitializedAsync builds the request with one value
 * entry per column, and rendering looks up each column's entry by name. Clicking Add validates the
 * MudForm and, only when it is valid, hands the request to OnValidSubmit, then resets the form and
 * every captured field component. After the first render a navigation-changing handler is
 * registered, which asks for confirmation while the form is touched, and Dispose removes that
 * registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.JournalRows.AddJournalRow;
using Prirovan.DigitalLabJournal.Application.JournalRows.RowValueApi;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Components.Datatypes;
using Prirovan.DigitalLabJournal.Client.Components.Forms;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.Client.Shared;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Formgenerator.Components
{
#pragma warning disable CS8618
    public class AddRowForm : ComponentBase, IDisposable
    {
        [Inject]
        NavigationManager _navigationManager { get; set; }

        [Parameter]
        public Guid JournalId { get; set; }
        [Parameter]
        public JournalVersionResponse ActiveVersion { get; set; }
        [Parameter]
        public EventCallback<AddJournalRowApiRequest> OnValidSubmit { get; set; }

        private MudForm _form;
        /// <summary>
        /// These mirror the MudForm's IsValid and IsTouched through the change callbacks in
        /// BuildRenderTree; AddRow reads the first and the navigation handler reads the second.
        /// </summary>
        private bool _isFormValid,
            _isTouched;
        /// <summary>
        /// Handle returned by RegisterLocationChangingHandler; it stays null until the first render
        /// completes, which is why Dispose uses a null-conditional call.
        /// </summary>
        private IDisposable _registration;
        /// <summary>
        /// Created in OnInitializedAsync, before the first render, because RenderFormContent looks
        /// up one entry per column in its Values.
        /// </summary>
        private AddJournalRowApiRequest _newRow;
        [Inject]
        private IStringLocalizer<AddRowForm> _localizer { get; set; }
        [Inject]
        private NavigationHistory _navigationHistory { get; set; }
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

        /// <summary>
        /// Collects the captured field components so that AddRow can reset each of them after a
        /// successful submit.
        /// </summary>
        private readonly List<AddPrimitiveDataType> _addPrimitiveDataTypeRef = new();
        /// <summary>
        /// Write-only property: each assignment appends to the list instead of replacing a single
        /// reference.
        /// </summary>
        private AddPrimitiveDataType AddPrimitiveDataTypeRef { set => _addPrimitiveDataTypeRef.Add(value); }

        /// <summary>
        /// The MudForm is bound two-way to the validity and touched flags, and its reference is
        /// captured into _form, which AddRow needs for Validate and ResetAsync.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MandatoryHint>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\r\n");
            builder.OpenComponent<MudForm>(2);
            builder.AddComponentParameter(3, "IsValid", _isFormValid);
            builder.AddComponentParameter(4, "IsValidChanged", EventCallback.Factory.Create<bool>(this, value => { _isFormValid = value; }));
            builder.AddComponentParameter(5, "IsTouched", _isTouched);
            builder.AddComponentParameter(6, "IsTouchedChanged", EventCallback.Factory.Create<bool>(this, value => { _isTouched = value; }));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderFormContent);
            builder.AddComponentReferenceCapture(34, component => _form = (MudForm)component);
            builder.CloseComponent();
        }

        private void RenderFormContent(RenderTreeBuilder builder)
        {
            // Ordering by SortOrder fixes the field order on screen, whatever order the columns
            // arrive in.
            foreach (var column in ActiveVersion.Columns.OrderBy(o => o.SortOrder))
            {
                // First throws if no entry's ColumnName equals this column's Name, so every
                // rendered column needs a matching value in _newRow.
                var currentRow = _newRow.Values.First(o => o.ColumnName.Equals(column.Name));
                builder.OpenComponent<DrasalixFormField>(8);
                builder.AddComponentParameter(9, "Class", "flex-1");
                builder.AddAttribute(10, "ChildContent", (RenderFragment)(fieldBuilder =>
                {
                    fieldBuilder.OpenComponent<AddPrimitiveDataType>(11);
                    fieldBuilder.AddComponentParameter(12, "Localizer", (IStringLocalizer)_localizer);
                    fieldBuilder.AddComponentParameter(13, "Column", column);
                    fieldBuilder.AddComponentParameter(14, "AddMode", true);
                    fieldBuilder.AddComponentParameter(15, "Row", currentRow);
                    fieldBuilder.AddComponentParameter(16, "RowChanged", EventCallback.Factory.Create<RowValueApiRequest>(this, value => { currentRow = value; }));
                    // Each capture goes through the appending setter, adding the field to the list
                    // that AddRow resets.
                    fieldBuilder.AddComponentReferenceCapture(17, component => AddPrimitiveDataTypeRef = (AddPrimitiveDataType)component);
                    fieldBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }

            builder.OpenComponent<DrasalixFormField>(18);
            builder.AddComponentParameter(19, "Class", "flex-1");
            builder.AddAttribute(20, "ChildContent", (RenderFragment)RenderAddButton);
            builder.CloseComponent();
        }

        /// <summary>
        /// ButtonType.Button keeps the click from acting as a form submit, so validation and
        /// submission happen only through AddRow.
        /// </summary>
        private void RenderAddButton(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(21);
            builder.AddComponentParameter(22, "Variant", Variant.Filled);
            builder.AddComponentParameter(23, "Color", Color.Success);
            builder.AddComponentParameter(24, "FullWidth", true);
            builder.AddComponentParameter(25, "ButtonType", ButtonType.Button);
            builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(AddRow)));
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<MudIcon>(28);
                contentBuilder.AddComponentParameter(29, "Icon", DrasalixIcons.Add);
                contentBuilder.CloseComponent();
                contentBuilder.AddMarkupContent(30, "\r\n            ");
                contentBuilder.OpenComponent<MudText>(31);
                contentBuilder.AddAttribute(32, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(33, (string)_localizer["Add"]);
                }));
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Builds the empty request from the version's columns, tagged with the journal id and
            // the version id.
            _newRow = AddJournalRowApiRequest.Create(ActiveVersion.Columns, JournalId, ActiveVersion.Id);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Registering only on the first render keeps one handler per component instance; later
            // renders would otherwise add more handlers.
            if (firstRender)
            {
                _registration = _navigationManager.RegisterLocationChangingHandler(OnLocationChangingHandler);
            }
        }

        /// <summary>
        /// _isFormValid is read after Validate, relying on the form having reported its validity
        /// through IsValidChanged. An invalid form returns without calling OnValidSubmit or
        /// resetting, so the entered values stay. On success the parent receives the request first,
        /// and only then are the form and fields cleared for the next row.
        /// </summary>
        private async Task AddRow()
        {
            // Validate the form
            await _form.Validate();
            if (!_isFormValid)
            {
                return;
            }
            await OnValidSubmit.InvokeAsync(_newRow);
            await _form.ResetAsync();
            _addPrimitiveDataTypeRef.ForEach(component => component.ResetToDefaultValue());
        }

        /// <summary>
        /// Navigation goes ahead silently while the form is untouched. When it is touched, the user
        /// is asked, and the navigation is cancelled if the dialog returns false.
        /// </summary>
        private async ValueTask OnLocationChangingHandler(LocationChangingContext locationChangingContext)
        {
            if (_isTouched)
            {
                // A navigation whose history entry state is exactly "IgnoreConfirmation" skips the
                // dialog, even with unsaved input.
                if (locationChangingContext?.HistoryEntryState != "IgnoreConfirmation")
                {
                    if (!await ShowLeaveFormConfirmDialog())
                    {
                        locationChangingContext?.PreventNavigation();
                    }
                }
            }
            await ValueTask.CompletedTask;
        }

        /// <summary>
        /// Returns the dialog result; the handler treats false as "stay on the page".
        /// </summary>
        private async Task<bool> ShowLeaveFormConfirmDialog()
            => await ConfirmDialog.Create(
                _dialogService,
                _localizer["Leaving confirmation"],
                _localizer["The form has been changed, and leaving will lead to lost entered data. Are you sure to leave?"],
                Color.Success,
                _localizer["Yes"]);

        /// <summary>
        /// Removes the location-changing handler so it stops intercepting navigation once the
        /// component is gone.
        /// </summary>
        public void Dispose()
        {
            _registration?.Dispose();
        }
    }
}
