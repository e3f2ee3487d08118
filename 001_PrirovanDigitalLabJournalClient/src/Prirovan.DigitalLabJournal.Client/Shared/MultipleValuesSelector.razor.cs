/*
 * Shows each entry of a list supplied by the parent as a closable, error-coloured chip whose body
 * comes from ItemTemplate. Closing a chip removes that entry from the same list instance the
 * parent passed in. It then raises OnValuesChanged so the parent can react. The component keeps no
 * copy of the list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Shared
{
    public class MultipleValuesSelector<TItem> : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // An empty list renders nothing at all, not even a wrapping element.
            if (!Items.Any())
                return;

            // Every iteration reuses the same sequence numbers, and no keys are set, so chips are
            // diffed by position. Removing a chip from the middle updates the chips after it
            // rather than keeping them as they were.
            foreach (var item in Items)
            {
                builder.OpenComponent<MudChip<string>>(0);
                builder.AddComponentParameter(1, "Color", (Color?)Color.Error);
                // The lambda captures this iteration's item, so each chip's close button removes
                // its own entry.
                builder.AddComponentParameter(2, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () => RemoveItem(item)));
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(4, ItemTemplate(item))));
                builder.CloseComponent();
            }
        }

        private async Task RemoveItem(TItem item)
        {
            Items.Remove(item);
            await OnValuesChanged.InvokeAsync();
        }

        private async Task ClearItems()
        {
            Items.Clear();
            await OnValuesChanged.InvokeAsync();
        }

        [Inject]
        private NavigationHistory _navigationHistory { get; set; }

        [Inject]
        private NavigationManager _navigationManager { get; set; }

        [Inject]
        private ISnackbar _snackbar { get; set; }

        [Inject]
        private IDialogService _dialogService { get; set; }

        [Inject]
        private Prirovan.DigitalLabJournal.Client.Contracts.Services.IBreadcrumbService _breadcrumbService { get; set; }

        [Inject]
        private Prirovan.DigitalLabJournal.Client.Helpers.ClientNavigationUrls _clientUrls { get; set; }

        [Inject]
        private Prirovan.DigitalLabJournal.Client.Contracts.Managers.IAppStateManager _appStateManager { get; set; }

        [Parameter]
        public RenderFragment<TItem> ItemTemplate { get; set; }

        [Parameter]
        public IList<TItem> Items { get; set; }

        [Parameter]
        public EventCallback OnValuesChanged { get; set; }
    }
}
