/*
 * Edits the ordered list of column requests for a journal version in the designer, bound two-way
 * through JournalVersionColumnsRequest and its Changed callback. Add, edit and delete each go
 * through VersionDesignerColumnDialog and change the list only when the dialog returns a non-null
 * result. A drop in the drop container reaches ItemUpdated, which passes the old and new positions
 * to MoveColumn, and that runs one of two renumbering passes before UpdateColumnList re-sorts the
 * list. Each change raises JournalVersionColumnsRequestChanged, then JournalVersionColumnsChanged,
 * and refreshes the drop container. The move logic assumes each SortOrder equals the column's
 * 1-based position in list order.
 */
using __ = Prirovan.DigitalLabJournal.Client.Helpers.ClientNavigationUrls.Journaldesigner;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Infrastructure.ExpectedValueRanges;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalColumns;
using Prirovan.DigitalLabJournal.Client.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System.Diagnostics.CodeAnalysis;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Dropdowns;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using System.Net.Http.Json;
using System.Xml.Linq;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components
{
    public partial class VersionDesignerColumnList
    {
        [Inject]
        private ExpectedValueRangesMapper _expectedValueRangesMapper { get; set; }

        [Inject]
        private JournalColumnsMapper _journalColumnsMapper { get; set; }

        [Parameter]
        public IStringLocalizer Localizer { get; set; }

        [Parameter]
        public List<DataTypeResponse> DataTypes { get; set; } = new();

        [Parameter]
        public List<ColumnApiRequest> JournalVersionColumnsRequest { get; set; }

        [Parameter]
        public EventCallback<List<ColumnApiRequest>> JournalVersionColumnsRequestChanged { get; set; }

        [Parameter]
        public EventCallback JournalVersionColumnsChanged { get; set; }

        /// <summary>
        /// When true, MoveColumn leaves the order unchanged after a drop.
        /// </summary>
        [Parameter]
        public bool ReadOnlyForm { get; set; } = default!;

        /// <summary>
        /// Percentage widths of the table columns; together they add up to 100%.
        /// </summary>
        private string _orderWidth = "5%";
        private string _nameWidth = "20%";
        private string _displayFormatWidth = "20%";
        private string _textAlignWidth = "10%";
        private string _isInputRequiredWidth = "10%";
        private string _dataTypeWidth = "17%";
        private string _actionWidth = "18%";

        private MudTable<ColumnApiRequest> _columnTable;
        /// <summary>
        /// Drop container whose Refresh is called after list changes so it redraws the items.
        /// </summary>
        private MudDropContainer<ColumnApiRequest> _columnDropZone;

        /// <summary>
        /// After the initial load to refresh the drop zone and load existing item.
        /// </summary>
        /// <param name="firstRender"></param>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            // Every render after the first refreshes the drop container so it picks up the current
            // list.
            if (!firstRender)
            {
                _columnDropZone.Refresh();
            }
        }

        /// <summary>
        /// Gets the data type name by id.
        /// </summary>
        /// <param name="dataTypeId">data type id</param>
        /// <returns>name of the data type or null</returns>
        private string GetDataTypeName(Guid dataTypeId)
        {
            // A null list yields an empty string, while an unknown id yields null from
            // FirstOrDefault.
            if(DataTypes == null) return string.Empty;
            return DataTypes.Where(o => o.Id.Equals(dataTypeId)).FirstOrDefault()?.Name;
        }

        /// <summary>
        /// Open the edit column dialog and handling the user changes on the requested model.
        /// </summary>
        private async Task OpenEditColumnDialog(ColumnApiRequest columnApiRequest)
        {
            // The dialog edits a copy, so a cancelled dialog (null result) leaves the listed
            // column untouched.
            ColumnApiRequest editedColumnApiRequest = _journalColumnsMapper.Clone(columnApiRequest);

            ColumnApiRequest changes = await VersionDesignerColumnDialog.Create(_dialogService, Localizer, Localizer["Edit Column"], DataTypes, editedColumnApiRequest, false, true);
            if (changes != null)
            {
                // Fields are copied onto the existing instance so the list keeps the same object
                // in the same place; the value range is cloned so the column does not share it
                // with the dialog result.
                columnApiRequest.Name = changes.Name;
                columnApiRequest.Description = changes.Description;
                columnApiRequest.SortOrder = changes.SortOrder;
                columnApiRequest.DisplayFormat = changes.DisplayFormat;
                columnApiRequest.TextAlign = changes.TextAlign;
                columnApiRequest.IsInputRequired = changes.IsInputRequired;
                columnApiRequest.CustomInputRequiredErrormessage = changes.CustomInputRequiredErrormessage;
                columnApiRequest.DataTypeId = changes.DataTypeId;
                columnApiRequest.UseOnlyDefaultValue = changes.UseOnlyDefaultValue;
                columnApiRequest.DefaultValue = changes.DefaultValue;
                columnApiRequest.ExampleValue = changes.ExampleValue;
                columnApiRequest.MaxDecimalPlaces = changes.MaxDecimalPlaces;
                columnApiRequest.ExpectedValueRange = _expectedValueRangesMapper.Clone(changes.ExpectedValueRange);

                _columnDropZone.Refresh();
                await JournalVersionColumnsRequestChanged.InvokeAsync(JournalVersionColumnsRequest);
                await JournalVersionColumnsChanged.InvokeAsync();
            }
        }

        /// <summary>
        /// Opens the add new column dialog and handles the user changes on the created model.
        /// </summary>
        private async Task OpenAddNewColumnDialog()
        {
            ColumnApiRequest changes = await VersionDesignerColumnDialog.Create(_dialogService, Localizer, Localizer["Add Column"], DataTypes, null, false, false);
            if (changes != null)
            {
                // The new column goes last: with sort orders 1..3 it gets 4, and an empty list
                // gives it 1.
                int newSortOrder = GetNewSortOrder();
                changes.SortOrder = newSortOrder;

                JournalVersionColumnsRequest.Add(changes);

                _columnDropZone.Refresh();
                await JournalVersionColumnsRequestChanged.InvokeAsync(JournalVersionColumnsRequest);
                await JournalVersionColumnsChanged.InvokeAsync();
            }
        }

        /// <summary>
        /// Opens the delete column dialog and handling the user changes on the requested model.
        /// </summary>
        private async Task OpenDeleteColumnDialog(ColumnApiRequest columnApiRequest)
        {
            // Unlike edit, the listed instance itself is passed, and the object the dialog returns
            // is the one removed.
            ColumnApiRequest changes = await VersionDesignerColumnDialog.Create(_dialogService, Localizer, Localizer["Delete Column"], DataTypes, columnApiRequest, true, false);
            if (changes != null)
            {
                JournalVersionColumnsRequest.Remove(changes);
                // Closes the gap left by the removal: orders 1,3,4 become 1,2,3 in list order.
                ReorderColumnsSortOrder();

                _columnDropZone.Refresh();
                await JournalVersionColumnsRequestChanged.InvokeAsync(JournalVersionColumnsRequest);
                await JournalVersionColumnsChanged.InvokeAsync();
            }
        }

        /// <summary>
        /// Get new sort order for new column.
        /// </summary>
        /// <returns></returns>
        private int GetNewSortOrder()
        {
            return GetMaxSortOrder() + 1;
        }

        /// <summary>
        /// Gets the highest sort order of the columns.
        /// </summary>
        /// <returns></returns>
        private int GetMaxSortOrder()
        {
            // DefaultIfEmpty(0) keeps Max from throwing on an empty list, so the result is then 0.
            return JournalVersionColumnsRequest.Select(o => o.SortOrder).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// Reorders the columns sort order.
        /// </summary>
        private void ReorderColumnsSortOrder()
        {
            // Numbers the columns 1..n by their current list position, whatever their old values
            // were.
            int sortOrderItem = 1;

            foreach (ColumnApiRequest item in JournalVersionColumnsRequest)
            {
                item.SortOrder = sortOrderItem;
                sortOrderItem++;
            }
        }

        /// <summary>
        /// Handles a drop: the dragged item still carries its old sort order, and IndexInZone is
        /// where it landed.
        /// </summary>
        private async Task ItemUpdated(MudItemDropInfo<ColumnApiRequest> dropItem)
        {
            int startDragColumnSortOrder = dropItem.Item.SortOrder;
            // index have 0 based and the sortorder 1 based
            int enterColumnIndex = dropItem.IndexInZone + 1;

            await MoveColumn(startDragColumnSortOrder, enterColumnIndex);
        }

        private async Task MoveColumn(int startColumnSortOrder, int enterColumnIndex)
        {
            if (ReadOnlyForm)
            {
                return;
            }

            // Equal positions fall through, so dropping a column in its own place changes nothing
            // and raises no events.
            if (startColumnSortOrder < enterColumnIndex)
            {
                // Moving down the list (for example 2 to 4) and moving up (4 to 2) need different
                // renumbering passes.
                SortColumnsFromStart(startColumnSortOrder, enterColumnIndex);
                await UpdateColumnList();
            }
            else if (startColumnSortOrder > enterColumnIndex)
            {
                SortColumnsFromEnd(startColumnSortOrder, enterColumnIndex);
                await UpdateColumnList();
            }
        }

        /// <summary>
        /// Moves a column down. Items before the target are renumbered from 1, and skipping the
        /// dragged one shifts each later item up by one; at the target the dragged column takes the
        /// target order and the target item the next free number. With 1..5, dragging 2 to 4:
        /// col1=1, col2=-1, col3=2, then col2=4 and col4=3.
        /// </summary>
        private void SortColumnsFromStart(int startDragColumnSortOrder, int enterColumnIndex)
        {
            // -1 marks the dragged column so First can find it again once the target is reached.
            int draggedColumnSortTempOrder = -1;
            int sortOrderItem = 1;

            foreach (ColumnApiRequest columnRequest in JournalVersionColumnsRequest)
            {
                if (columnRequest.SortOrder == startDragColumnSortOrder)
                {
                    columnRequest.SortOrder = draggedColumnSortTempOrder;
                    continue;
                }

                if (columnRequest.SortOrder == enterColumnIndex)
                {
                    JournalVersionColumnsRequest
                        .First(o => o.SortOrder.Equals(draggedColumnSortTempOrder))
                        .SortOrder = enterColumnIndex;

                    columnRequest.SortOrder = sortOrderItem;
                    // Returning here leaves every later item as it was, since those positions do
                    // not change.
                    return;
                }

                columnRequest.SortOrder = sortOrderItem;
                sortOrderItem++;
            }
        }

        /// <summary>
        /// Moves a column up. The target item is parked at -1 and the counter jumps by two, leaving
        /// room for the dragged column and the target; when the dragged column is reached it takes
        /// the target order and the parked item the one after. With 1..5, dragging 4 to 2: col1=1,
        /// col2=-1, col3=4, then col4=2 and col2=3; col5 keeps 5.
        /// </summary>
        private void SortColumnsFromEnd(int startDragColumnSortOrder, int enterColumnIndex)
        {
            int enterDraggedColumnSortTempOrder = -1;
            int sortOrderItem = 1;
            foreach (ColumnApiRequest columnRequest in JournalVersionColumnsRequest)
            {
                if (columnRequest.SortOrder == enterColumnIndex)
                {
                    columnRequest.SortOrder = enterDraggedColumnSortTempOrder;
                    sortOrderItem += 2;
                    continue;
                }

                if (columnRequest.SortOrder == startDragColumnSortOrder)
                {
                    columnRequest.SortOrder = enterColumnIndex;
                    JournalVersionColumnsRequest
                        .First(o => o.SortOrder.Equals(enterDraggedColumnSortTempOrder))
                        .SortOrder = enterColumnIndex + 1;
                    // Items after the dragged column keep their orders, which are already correct.
                    return;
                }

                columnRequest.SortOrder = sortOrderItem;
                sortOrderItem++;
            }
        }

        /// <summary>
        /// True only for the first column, whose sort order is 1.
        /// </summary>
        private bool CheckDisableUpColumn(ColumnApiRequest columnApiRequest)
        {
            int minSortOrder = 1;
            return columnApiRequest.SortOrder == minSortOrder;
        }

        private bool CheckDisableDownColumn(ColumnApiRequest columnApiRequest)
        {
            // True for the column holding the highest sort order, which is the last one.
            int maxSortOrder = GetMaxSortOrder();
            return columnApiRequest.SortOrder == maxSortOrder;
        }

        private async Task UpdateColumnList()
        {
            // Builds a new list sorted by the renumbered orders and assigns it to the parameter,
            // so the parent receives a different instance through the Changed callback.
            JournalVersionColumnsRequest = JournalVersionColumnsRequest.OrderBy(o => o.SortOrder).ToList();

            await JournalVersionColumnsRequestChanged.InvokeAsync(JournalVersionColumnsRequest);
            await JournalVersionColumnsChanged.InvokeAsync();
            _columnDropZone.Refresh();
        }
    }
}
