/*
 * Renders nothing and writes an API error response onto the cascaded EditContext as validation
 * messages. It subscribes to the context's validation-requested and field-changed events, so
 * server messages are cleared when the form is validated again or when the affected field is
 * edited. It unsubscribes when the cascaded context changes or when the component is disposed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Helpers;

public sealed class EditContextApiExceptionFallback : ComponentBase, IDisposable
{
    private ValidationMessageStore? _messageStore;
    private EditContext? _editContext;

    [CascadingParameter] private EditContext CurrentEditContext { get; set; } = default!;

    protected override void OnParametersSet()
    {
        // When the cascaded context is unchanged, the existing subscriptions are kept so the
        // handlers are not attached twice.
        if (CurrentEditContext == _editContext)
            return;

        Detach();
        _editContext = CurrentEditContext;
        _messageStore = new ValidationMessageStore(_editContext);
        _editContext.OnValidationRequested += OnValidationRequested;
        _editContext.OnFieldChanged += OnFieldChanged;
    }

    public void PopulateFormErrors(ApiErrorResponse? apiErrorResponse)
    {
        if (_editContext is null || _messageStore is null || apiErrorResponse is null)
            return;

        // Earlier server messages are removed first, so only this response's errors remain.
        _messageStore.Clear();

        if (apiErrorResponse.ValidationErrors?.Any() == true)
        {
            foreach (var error in apiErrorResponse.ValidationErrors)
                _messageStore.Add(_editContext.Field(error.Name), error.Reason);
        }
        else
        {
            // Without field errors, the message falls back to the error message, then to the
            // title, then to empty. It is filed under a field keyed by the response object with an
            // empty name, so it belongs to no input on the form.
            string message = apiErrorResponse.ErrorMessage ?? apiErrorResponse.Title ?? string.Empty;
            _messageStore.Add(new FieldIdentifier(apiErrorResponse, string.Empty), message);
        }

        _editContext.NotifyValidationStateChanged();
    }

    private void OnValidationRequested(object? sender, ValidationRequestedEventArgs e) => _messageStore?.Clear();

    private void OnFieldChanged(object? sender, FieldChangedEventArgs e) => _messageStore?.Clear(e.FieldIdentifier);

    private void Detach()
    {
        if (_editContext is null)
            return;

        _editContext.OnValidationRequested -= OnValidationRequested;
        _editContext.OnFieldChanged -= OnFieldChanged;
    }

    public void Dispose() => Detach();
}
