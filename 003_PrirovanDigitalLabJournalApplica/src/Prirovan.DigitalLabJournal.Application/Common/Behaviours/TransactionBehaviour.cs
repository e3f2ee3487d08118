/*
 * MediatR pipeline step that runs the rest of the pipeline inside a database transaction on the
 * application DbContext. It commits the transaction after the handler returns.
 */
using MediatR;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence;

namespace Prirovan.DigitalLabJournal.Application.Common.Behaviours;

public sealed class TransactionBehaviour<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
    where TRequest : notnull
{
    private readonly IApplicationDbContext _dbContext;

    public TransactionBehaviour(IApplicationDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
    {
        // If a transaction is already open, the step reuses it instead of starting a second one,
        // and leaves the commit to whoever opened it.
        if (_dbContext.Database.CurrentTransaction is not null)
        {
            return await next();
        }

        await using var transaction = await _dbContext.Database.BeginTransactionAsync(cancellationToken);
        var response = await next();
        // The commit is reached only when next completes. An exception skips it, and disposing the
        // uncommitted transaction rolls it back.
        await transaction.CommitAsync(cancellationToken);

        return response;
    }
}
