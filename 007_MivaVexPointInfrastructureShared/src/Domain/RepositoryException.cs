using System;

namespace MivaVex.Point.Infrastructure.Shared.Domain
{
    /// <summary>
    /// A commit that the database refused for a reason no caller can mend; the original failure is
    /// the inner exception.
    /// </summary>
    public class RepositoryException : Exception
    {
        public RepositoryException(Exception innerException)
            : base("Saving the changes failed.", innerException)
        {
        }
    }
}
