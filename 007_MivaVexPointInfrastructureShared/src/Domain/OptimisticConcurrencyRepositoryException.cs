using System;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Infrastructure.Shared.Domain
{
    /// <summary>
    /// A commit refused because another commit changed the same aggregate since it was read (its
    /// AggregateVersion no longer matches).
    /// </summary>
    public class OptimisticConcurrencyRepositoryException : DomainException
    {
        public OptimisticConcurrencyRepositoryException(Exception innerException)
            : base("The data was changed by someone else since it was read.", innerException)
        {
        }
    }
}
