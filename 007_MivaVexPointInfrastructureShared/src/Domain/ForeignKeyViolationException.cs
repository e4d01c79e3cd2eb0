using System;

namespace MivaVex.Point.Infrastructure.Shared.Domain
{
    /// <summary>
    /// A commit refused because a row that is to go is still referenced by another.
    /// </summary>
    public class ForeignKeyViolationException : RepositoryException
    {
        public ForeignKeyViolationException(Exception innerException)
            : base(innerException)
        {
        }
    }
}
