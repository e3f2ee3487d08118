/*
 * Wraps a MudSelect<string> so the user picks one member name of the enum TEnum, and hands the
 * choice to and from the parent as a string through EnumValue and EnumValueChanged. OnInitialized
 * copies EnumValue into the private field once. After that, the select reads and writes the Value
 * property, whose setter checks the name against TEnum and then raises EnumValueChanged.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components;

public class MudSelectEnum<TEnum> : ComponentBase where TEnum : Enum
{
    /// <summary>
    /// Holds the name shown as selected. It is seeded from EnumValue during initialization and
    /// replaced on each user change.
    /// </summary>
    private string _innerValue;

    [Inject] private NavigationHistory _navigationHistory { get; set; }

    [Inject] private NavigationManager _navigationManager { get; set; }

    [Inject] private ISnackbar _snackbar { get; set; }

    [Inject] private IDialogService _dialogService { get; set; }

    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }

    [Inject] private ClientNavigationUrls _clientUrls { get; set; }

    [Inject] private IAppStateManager _appStateManager { get; set; }

    [Parameter] public string Class { get; set; } = "";

    [Parameter] public string Label { get; set; }

    [Parameter] public string EnumValue { get; set; }

    [Parameter] public EventCallback<string> EnumValueChanged { get; set; }

    [Parameter] public bool Readonly { get; set; }

    [Parameter] public bool Clearable { get; set; }

    /// <summary>
    /// The setter's order matters: store first, then validate, then notify the parent.
    /// </summary>
    private string Value
    {
        get => _innerValue;
        set
        {
            _innerValue = value;
            // Empty or whitespace means the selection was cleared, so only non-empty names are
            // checked. For a name not in TEnum, Enum.Parse throws after the field is already set,
            // and the notification below is then never reached.
            if (!string.IsNullOrWhiteSpace(value))
                _ = (TEnum)Enum.Parse(typeof(TEnum), value);

            // The parent callback is dispatched through InvokeAsync and its task is discarded, so
            // the setter stays synchronous.
            _ = InvokeAsync(() => EnumValueChanged.InvokeAsync(_innerValue));
        }
    }

    /// <summary>
    /// Each name from Enum.GetNames becomes a MudSelectItem whose value and displayed text are the
    /// same string, listed in the order GetNames returns.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudSelect<string>>(0);
        __builder.AddAttribute(1, "Label", Label);
        __builder.AddAttribute(2, "Variant", global::MudBlazor.Variant.Outlined);
        __builder.AddAttribute(3, "Margin", global::MudBlazor.Margin.Dense);
        __builder.AddAttribute(4, "Clearable", Clearable);
        __builder.AddAttribute(5, "ReadOnly", Readonly);
        __builder.AddAttribute(6, "Class", Class);
        __builder.AddAttribute(7, "Value", Value);
        // Selection changes go through the Value setter rather than straight to the field, so they
        // are validated and reported.
        __builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, (string __value) => { Value = __value; }));
        __builder.AddAttribute(9, "ChildContent", (RenderFragment)((__builder2) => {
            foreach (var type in Enum.GetNames(typeof(TEnum)))
            {
                __builder2.OpenComponent<MudSelectItem<string>>(10);
                __builder2.AddAttribute(11, "Value", type);
                __builder2.AddAttribute(12, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(13, type);
                }
                ));
                __builder2.CloseComponent();
            }
        }
        ));
        __builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        SetTextAlign();
    }

    /// <summary>
    /// Writes the field directly instead of going through Value, so initialization neither parses
    /// the name nor raises EnumValueChanged.
    /// </summary>
    private void SetTextAlign()
    {
        _innerValue = EnumValue;
    }
}
