// Stand-in for Blazored.FluentValidation's FluentValidationValidator: validates the cascading EditContext's model with FluentValidation on submit and on each field change.
using System.Collections;
using System.Globalization;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Blazored.FluentValidation;

public class FluentValidationValidator : ComponentBase, IDisposable
{
    private EditContext? _editContext;
    private ValidationMessageStore? _messages;

    [CascadingParameter] private EditContext? CurrentEditContext { get; set; }

    [Inject] private IServiceProvider ServiceProvider { get; set; } = null!;

    [Parameter] public IValidator? Validator { get; set; }

    protected override void OnParametersSet()
    {
        if (CurrentEditContext == _editContext) return;
        Dispose();
        _editContext = CurrentEditContext ?? throw new InvalidOperationException(
            $"{nameof(FluentValidationValidator)} requires a cascading parameter of type {nameof(EditContext)}, e.g. inside an EditForm.");
        _messages = new ValidationMessageStore(_editContext);
        _editContext.OnValidationRequested += OnValidationRequested;
        _editContext.OnFieldChanged += OnFieldChanged;
    }

    public void Dispose()
    {
        if (_editContext is null) return;
        _editContext.OnValidationRequested -= OnValidationRequested;
        _editContext.OnFieldChanged -= OnFieldChanged;
    }

    private async void OnValidationRequested(object? sender, ValidationRequestedEventArgs e) => await ValidateAsync(null);

    private async void OnFieldChanged(object? sender, FieldChangedEventArgs e) => await ValidateAsync(e.FieldIdentifier);

    private async Task ValidateAsync(FieldIdentifier? changedField)
    {
        var editContext = _editContext!;
        var model = editContext.Model;
        var validator = Validator ?? (IValidator?)ServiceProvider.GetService(typeof(IValidator<>).MakeGenericType(model.GetType()));
        // With no validator given or registered, this stub skips validation, whereas
        // Blazored.FluentValidation by default also searches loaded assemblies for one.
        if (validator is null) return;

        var result = await validator.ValidateAsync(new ValidationContext<object>(model));
        var failures = result.Errors.Select(failure => (Field: ToFieldIdentifier(model, failure.PropertyName), failure.ErrorMessage)).ToList();
        if (changedField is { } field)
        {
            _messages!.Clear(field);
            _messages.Add(field, failures.Where(failure => failure.Field.Equals(field)).Select(failure => failure.ErrorMessage));
        }
        else
        {
            _messages!.Clear();
            foreach (var failure in failures)
                _messages.Add(failure.Field, failure.ErrorMessage);
        }
        editContext.NotifyValidationStateChanged();
    }

    private static FieldIdentifier ToFieldIdentifier(object model, string propertyPath)
    {
        var tokens = propertyPath.Split('.', '[');
        var owner = model;
        foreach (var token in tokens[..^1])
        {
            var next = token.EndsWith(']')
                ? ElementAt(owner, int.Parse(token[..^1], CultureInfo.InvariantCulture))
                : owner.GetType().GetProperty(token)?.GetValue(owner);
            if (next is null) return new FieldIdentifier(owner, token);
            owner = next;
        }
        return new FieldIdentifier(owner, tokens[^1]);
    }

    private static object? ElementAt(object owner, int index) => owner switch
    {
        IList list => index < list.Count ? list[index] : null,
        IEnumerable items => items.Cast<object?>().ElementAtOrDefault(index),
        _ => null
    };
}
