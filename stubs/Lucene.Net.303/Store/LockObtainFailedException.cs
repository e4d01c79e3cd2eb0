// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
using System;
using System.IO;

namespace Lucene.Net.Store
{
    /// <summary>Thrown when the write lock of an index is held by another writer.</summary>
    public class LockObtainFailedException : IOException
    {
        public LockObtainFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
