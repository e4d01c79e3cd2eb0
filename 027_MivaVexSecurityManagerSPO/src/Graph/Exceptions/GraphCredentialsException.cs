/*
 * Declares an obsolete ApiException subtype whose two constructors pass a message, with or without
 * an inner exception, straight to the base.
 */
using MivaVex.SecurityManager.Base.Exceptions;
using System;

namespace MivaVex.SecurityManager.SPO.Graph.Exceptions
{
    [Obsolete]
    public class GraphCredentialsException : ApiException
    {
        public GraphCredentialsException(string message) : base(message)
        {
        }

        public GraphCredentialsException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
