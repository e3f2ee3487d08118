/*
 * Blazor component base that gives each instance one cancellation token. Dispose cancels the token
 * and then frees its source, which signals any work that was given the token.
 */
using Microsoft.AspNetCore.Components;

namespace Prirovan.DigitalLabJournal.Client.Components;

public abstract class CancelableComponent : ComponentBase, IDisposable
{
    private readonly CancellationTokenSource _cancellationTokenSource = new();

    protected CancellationToken CancellationToken => _cancellationTokenSource.Token;

    public virtual void Dispose()
    {
        _cancellationTokenSource.Cancel();
        _cancellationTokenSource.Dispose();
    }
}
