/*
 * Wraps a caught exception as an ApiException, reusing its message; the type is marked obsolete.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.SPO.Model
{
    [Obsolete]
    public class InvalidSpCollectionNameException : ApiException
    {
        public InvalidSpCollectionNameException(Exception occuredException) : base(occuredException.Message, occuredException)
        {
        }
    }
}
