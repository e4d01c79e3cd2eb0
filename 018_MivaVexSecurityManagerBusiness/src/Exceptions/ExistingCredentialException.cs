/*
 * Obsolete API exception for a clash of credential names; the parameterless constructor supplies a
 * fixed message, so callers need not pass one.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    [Obsolete()]
    public class ExistingCredentialException : ApiException
    {
        public ExistingCredentialException(string errorDescription, Exception innerException) : base(errorDescription, innerException) { }
        public ExistingCredentialException() : base("Credentials with given name already exist.") { }
    }
}
