using System;

namespace MivaVex.SecurityManager.SPO.Exceptions
{
    /// <summary>
    /// A failure of a client object call, keeping the original as inner exception; without a
    /// message of its own it takes the inner one's.
    /// </summary>
    public class ClientException : Exception
    {
        public ClientException(Exception innerException) : base(innerException.Message, innerException)
        {
        }

        public ClientException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
