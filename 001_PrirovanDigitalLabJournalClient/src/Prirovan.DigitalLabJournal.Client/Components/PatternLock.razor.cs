/*
 * Renders a 3×3 pattern-lock pad as an SVG, with an optional label and a validation message, and
 * reports the drawn pattern as a string value. The markup only draws the dots and empty groups;
 * JavaScript reached through CustomEventInterop handles the drawing and raises the result. After
 * the first render, the component registers a .NET handler against the element id. That handler
 * converts the nullable integer it receives into Value and raises ValueChanged for two-way
 * binding.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Components;

public class PatternLock : ComponentBase
{
    [Parameter]
    public string Value { get; set; }
    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }
    [Parameter]
    public string Label { get; set; }
    [Parameter]
    public string ElementId { get; set; }
    [Parameter]
    public bool IsDisabled { get; set; }
    /// <summary>
    /// Used only to tell ValidationMessage which model field's errors to show.
    /// </summary>
    [Parameter]
    public Expression<Func<string>> For { get; set; }

    [Inject]
    private IJSRuntime _jsRuntime { get; set; }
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

    /// <summary>
    /// Created once on the first render; later renders reuse it and do not register the handler
    /// again.
    /// </summary>
    private CustomEventInterop Interop { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "relative pa-3");

        builder.OpenComponent<MudOverlay>(2);
        // When IsDisabled is true, an absolutely positioned, transparent overlay covers the
        // relative container and blocks pointer input to the pad without dimming it.
        builder.AddComponentParameter(3, "Visible", IsDisabled);
        builder.AddComponentParameter(4, "DarkBackground", false);
        builder.AddComponentParameter(5, "Absolute", true);
        builder.CloseComponent();

        // Label is skipped for both null and empty strings.
        if (!string.IsNullOrEmpty(Label))
        {
            builder.OpenElement(6, "label");
            builder.AddContent(7, Label);
            builder.CloseElement();
        }

        builder.OpenElement(8, "svg");
        builder.AddAttribute(9, "class", "patternlock");
        // The interop call locates the element by this id, so ElementId must be set before the
        // first render for the handler to attach.
        builder.AddAttribute(10, "id", ElementId);
        builder.AddAttribute(11, "viewBox", "0 0 100 100");
        builder.AddAttribute(12, "xmlns", "http://www.w3.org/2000/svg");
        // Nine dots of radius 2 sit at 20, 50 and 80 on each axis of the 100×100 viewBox; the
        // empty lock-actives and lock-lines groups are placeholders for the script to fill while a
        // pattern is drawn.
        builder.AddMarkupContent(13,
            "<g class=\"lock-actives\"></g>" +
            "<g class=\"lock-lines\"></g>" +
            "<g class=\"lock-dots\">" +
            "<circle cx=\"20\" cy=\"20\" r=\"2\"></circle>" +
            "<circle cx=\"50\" cy=\"20\" r=\"2\"></circle>" +
            "<circle cx=\"80\" cy=\"20\" r=\"2\"></circle>" +
            "<circle cx=\"20\" cy=\"50\" r=\"2\"></circle>" +
            "<circle cx=\"50\" cy=\"50\" r=\"2\"></circle>" +
            "<circle cx=\"80\" cy=\"50\" r=\"2\"></circle>" +
            "<circle cx=\"20\" cy=\"80\" r=\"2\"></circle>" +
            "<circle cx=\"50\" cy=\"80\" r=\"2\"></circle>" +
            "<circle cx=\"80\" cy=\"80\" r=\"2\"></circle>" +
            "</g>");
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "mud-input-control-helper-container");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "d-flex flex-column mud-input-helper-text mud-input-error");
        // ValidationMessage needs an EditContext cascaded from an enclosing form, and shows the
        // messages recorded for the For expression.
        builder.OpenComponent<ValidationMessage<string>>(18);
        builder.AddMultipleAttributes(19, new Dictionary<string, object> { { "class", "me-auto" } });
        builder.AddComponentParameter(20, "For", For);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Registration waits until after the first render because the svg element must exist in
        // the DOM before script can attach to it.
        if (firstRender)
        {
            Interop = new CustomEventInterop(_jsRuntime);
        
            await Interop.SetupCustomPatternLockEventCallback(ElementId, OnInputPatternLockEventHandler);
        }

        await base.OnAfterRenderAsync(firstRender);
    }
    
    /// <summary>
    /// A null value becomes a null string, so a cleared pattern sets Value to null rather than an
    /// empty string.
    /// </summary>
    private async Task OnInputPatternLockEventHandler(int? value)
    {
        Value = value?.ToString();
        await ValueChanged.InvokeAsync(value?.ToString());
    }
}
