/*
 * Validates each endpoint argument that is not a MediatR request with every validator resolved for
 * its runtime type, and gathers all failures. The endpoint is called only when there are none;
 * otherwise the filter answers 400 through ApiResults.Error.
 */
using FluentValidation;
using MediatR;

namespace Prirovan.DigitalLabJournal.Server.Web;

/// <summary>Runs every <see cref="IValidator{T}"/> registered for a request body (Basic and server-side) before the handler.
/// MediatR requests are left to the Application's own validation behaviour.</summary>
public sealed class ValidationFilter : IEndpointFilter
{
    public async ValueTask<object?> InvokeAsync(EndpointFilterInvocationContext context, EndpointFilterDelegate next)
    {
        var failures = new List<FluentValidation.Results.ValidationFailure>();

        // OfType<object> drops null arguments, so GetType below never sees null.
        foreach (var argument in context.Arguments.OfType<object>().Where(a => a is not IBaseRequest))
        {
            var validatorType = typeof(IValidator<>).MakeGenericType(argument.GetType());
            foreach (var validator in context.HttpContext.RequestServices.GetServices(validatorType).OfType<IValidator>())
            {
                var result = await validator.ValidateAsync(new ValidationContext<object>(argument), context.HttpContext.RequestAborted);
                failures.AddRange(result.Errors);
            }
        }

        if (failures.Count == 0)
        {
            return await next(context);
        }

        // Only the first message per property is sent, so two failed rules on Name give one Name
        // entry.
        return ApiResults.Error(StatusCodes.Status400BadRequest, null,
            failures.GroupBy(f => f.PropertyName).Select(g => KeyValuePair.Create(g.Key, g.First().ErrorMessage)));
    }
}
