/*
 * Obsolete API exception for failures while getting site groups, holding a description and the
 * exception that caused it.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    [Obsolete]

    public class GetSiteGroupsException : ApiException
    {
        public GetSiteGroupsException(string errorDescription, Exception innerException) : base(errorDescription,
            innerException) { }

        public GetSiteGroupsException() { }
    }
}
