/*
 * Obsolete API exception for failures involving site collection admins, built either empty or from
 * a description plus an inner exception.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    [Obsolete]

    public class SiteCollectionAdminsException : ApiException
    {
        public SiteCollectionAdminsException(string errorDescription, Exception innerException) : base(
            errorDescription, innerException) { }

        public SiteCollectionAdminsException() { }
    }
}
