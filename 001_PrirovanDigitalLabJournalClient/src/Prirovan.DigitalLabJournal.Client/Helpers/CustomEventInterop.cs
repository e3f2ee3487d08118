/*
 * Connects a JavaScript pattern-lock widget to .NET: setup stores the callback and passes the
 * script a reference to this object. The script then calls OnPatternLockInput with each value.
 */
using Microsoft.JSInterop;

namespace Prirovan.DigitalLabJournal.Client.Helpers;

/// <summary>Receives the browser events that wwwroot/js/app.js raises for a component.</summary>
public class CustomEventInterop
{
    private readonly IJSRuntime _jsRuntime;
    private Func<int?, Task>? _patternLockCallback;

    public CustomEventInterop(IJSRuntime jsRuntime) => _jsRuntime = jsRuntime;

    public async Task SetupCustomPatternLockEventCallback(string elementId, Func<int?, Task> callback)
    {
        // Only one callback is kept; a later setup replaces the earlier one.
        _patternLockCallback = callback;
        await _jsRuntime.InvokeVoidAsync("patternLock.setup", elementId, DotNetObjectReference.Create(this));
    }

    [JSInvokable]
    public Task OnPatternLockInput(int? value) => _patternLockCallback?.Invoke(value) ?? Task.CompletedTask;
}
