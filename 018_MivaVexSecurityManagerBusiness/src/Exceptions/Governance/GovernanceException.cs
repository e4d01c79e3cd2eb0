/*
 * API exception for governance operations, not marked obsolete, built either empty or from a
 * description plus an inner exception.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions.Governance
{
    public class GovernanceException : ApiException
    {
        public GovernanceException()
        {
        }

        public GovernanceException(string errorDescription, Exception innerException) : base(errorDescription, innerException)
        {
        }
    }
}
