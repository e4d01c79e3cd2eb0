using System;

namespace MivaVex.SecurityManager.SPO.Exceptions
{
    /// <summary>
    /// A stream that cannot be read from its start, such as a user photo taken from a response.
    /// </summary>
    public class MemoryStreamNotSeekableException : Exception
    {
        public MemoryStreamNotSeekableException(string message) : base(message)
        {
        }
    }
}
