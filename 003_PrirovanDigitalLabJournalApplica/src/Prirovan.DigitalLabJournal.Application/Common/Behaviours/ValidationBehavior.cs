/*
 * MediatR pipeline step that runs every registered FluentValidation validator for the request
 * before the handler. If any rule fails, it throws ApplicationResultException with one message per
 * property.
 */
using FluentValidation;
using FluentValidation.Results;
using MediatR;
using Prirovan.DigitalLabJournal.Application.Exceptions;

namespace Prirovan.DigitalLabJournal.Application.Common.Behaviours;

public sealed class ValidationBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
    where TRequest : notnull
{
    private readonly IEnumerable<IValidator<TRequest>> _validators;

    public ValidationBehavior(IEnumerable<IValidator<TRequest>> validators)
    {
        _validators = validators;
    }

    public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
    {
        var failures = new List<ValidationFailure>();
        foreach (var validator in _validators)
        {
            // Validators run one after another, and all their failures are collected before any
            // decision is made.
            failures.AddRange((await validator.ValidateAsync(request, cancellationToken)).Errors);
        }

        // Failures are grouped by property name, and only the first message of each group is kept.
        // For example, two failures on Name give a single Name entry.
        var errors = failures
            .GroupBy(f => f.PropertyName)
            .ToDictionary(g => g.Key, g => g.First().ErrorMessage);

        // With no validators registered, or none failing, the dictionary is empty and the request
        // goes on to the handler.
        if (errors.Count > 0)
        {
            throw new ApplicationResultException(errors);
        }

        return await next();
    }
}
