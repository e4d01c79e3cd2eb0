/*
 * Wraps a caught exception as a sign-in failure and reuses its message. A null inner exception
 * throws when its Message is read.
 */
using System;

namespace MivaVex.SecurityManager.SPO.Exceptions
{
    public class CsomSigninException : Exception
    {
        public CsomSigninException(Exception innerException) : base(innerException.Message, innerException)
        {
        }
    }
}
