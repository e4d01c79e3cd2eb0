/*
 * Obsolete API exception for failures while loading an item's child entries, built either empty or
 * from a description and an inner cause.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;


namespace MivaVex.SecurityManager.Business.Exceptions
{
    [Obsolete]

    public class LoadOneDriveItemChildrenException : ApiException
    {
        public LoadOneDriveItemChildrenException(string errorDescription, Exception innerException) : base(
            errorDescription, innerException) { }

        public LoadOneDriveItemChildrenException() { }
    }
}
