/*
 * Declares an exception type that adds no members and passes a message, and optionally a cause, to
 * Exception.
 */
using System;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Queries {
  public class InvalidLuceneQueryException : Exception {
    public InvalidLuceneQueryException(string message) : base(message) { }

    /// <summary>
    /// The cause is kept as InnerException, so its own stack trace stays available.
    /// </summary>
    public InvalidLuceneQueryException(string message, Exception innerException) : base(message, innerException) { }
  }
}
