/*
 * Lists only the validation messages of the cascaded EditContext that are not returned by
 * GetValidationMessagesForProperties. It subscribes to the context's OnValidationStateChanged,
 * recomputes that list on each change and re-renders. It moves the subscription when a different
 * EditContext instance arrives and removes it on disposal. Nothing is rendered while the list is
 * empty.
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
using System.Linq;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions;
using Prirovan.DigitalLabJournal.Application.Enums;
using Prirovan.DigitalLabJournal.Application.Journals;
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
namespace Prirovan.DigitalLabJournal.Client.Components.Forms;

public class DrasalixValidationSummary : ComponentBase, IDisposable
{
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
    /// Starts empty, so nothing is shown until the first validation-state change.
    /// </summary>
    private List<string> _nonPropertyErrors = new List<string>();

    /// <summary>
    /// Remembers which context holds the subscription, so the handler can be detached from exactly
    /// that instance later.
    /// </summary>
    private EditContext _previousEditContext;

    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        // Without remaining messages no list element is emitted at all.
        if (_nonPropertyErrors.Any()) {
        __builder.OpenElement(0, "ul");
        __builder.AddAttribute(1, "class", "validation-errors");

        foreach (string e in _nonPropertyErrors)
        {
            __builder.OpenElement(2, "li");
            __builder.AddAttribute(3, "class", "validation-message");
            __builder.AddContent(4, e);
            __builder.CloseElement();
        }

        __builder.CloseElement();
    }
    }

    [CascadingParameter]
    private EditContext CurrentEditContext { get; set; }

    /// <summary>
    /// Throws unless the component sits inside something cascading an EditContext; subscribing only
    /// when the instance differs keeps repeated parameter updates from adding the handler twice.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (CurrentEditContext == null)
        {
            throw new InvalidOperationException(
                $"ValidationSummary requires a cascading parameter " +
                $"of type {nameof(EditContext)}. For example, you can use " +
                $"{nameof(ValidationSummary)} inside an {nameof(EditForm)}.");
        }

        if (CurrentEditContext != _previousEditContext)
        {
            // Detaching first stops the old context from still calling the handler after a switch.
            DetachValidationStateChangedListener();
            CurrentEditContext.OnValidationStateChanged += HandleValidationStateChanged;
            _previousEditContext = CurrentEditContext;
        }
    }

    private void HandleValidationStateChanged(object sender, ValidationStateChangedEventArgs e)
    {
        // Except has set semantics, so duplicates collapse and any message equal to a property
        // message is dropped: all = ["Name required", "Save failed", "Save failed"] with property
        // = ["Name required"] gives ["Save failed"].
        var allErrors = CurrentEditContext.GetValidationMessages().ToList();
        var handledPropertyErrors = CurrentEditContext.GetValidationMessagesForProperties();

        _nonPropertyErrors = allErrors.Except(handledPropertyErrors).ToList();

        // The event is raised outside this component's own render cycle, so a re-render must be
        // requested explicitly.
        StateHasChanged();
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    /// <summary>
    /// Unsubscribing first keeps the context from calling into a disposed component.
    /// </summary>
    void IDisposable.Dispose()
    {
        DetachValidationStateChangedListener();
        Dispose(true);
    }

    private void DetachValidationStateChangedListener()
    {
        if (_previousEditContext != null)
        {
            _previousEditContext.OnValidationStateChanged -= HandleValidationStateChanged;
        }
    }
}
