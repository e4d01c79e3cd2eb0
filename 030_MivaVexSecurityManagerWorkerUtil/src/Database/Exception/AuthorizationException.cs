/*
 * Signals that GetCredentials found no credential row for a tenant ID.
 */
using System;

namespace MivaVex.SecurityManager.WorkerUtils.Database.Exception
{
    class AuthorizationException : ApplicationException
    {
        public AuthorizationException(string message) : base(message)
        {
        }
    }
}
