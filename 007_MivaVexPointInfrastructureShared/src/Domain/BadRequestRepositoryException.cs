using System;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Infrastructure.Shared.Domain
{
    /// <summary>
    /// A commit refused because of the data sent, such as a unique key that is already taken; as a
    /// domain exception it reaches the caller as a bad request.
    /// </summary>
    public class BadRequestRepositoryException : DomainException
    {
        public BadRequestRepositoryException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }
}
