/*
 * Handles a query and returns its TResult through MediatR's request pipeline.
 */
using MediatR;

namespace MivaVex.Point.Application.SeedWork.Queries
{
    public interface IQueryHandler<in TQuery, TResult> : IRequestHandler<TQuery, TResult>
        where TQuery : IQuery<TResult>
    {
    }
}
