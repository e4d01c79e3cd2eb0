/*
 * Wraps a caught exception as a server-connection failure and reuses its message. A null inner
 * exception throws when its Message is read.
 */
using System;

namespace MivaVex.SecurityManager.SPO.Exceptions
{
    public class CsomServerConnectionException : Exception
    {
        public CsomServerConnectionException(Exception innerException) : base(innerException.Message, innerException)
        {
        }
    }
}
