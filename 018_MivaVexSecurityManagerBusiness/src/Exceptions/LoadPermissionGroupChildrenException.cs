/*
 * Obsolete API exception for failures while loading the children of a permission group; one
 * constructor takes a description and inner cause, the other takes nothing.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;


namespace MivaVex.SecurityManager.Business.Exceptions
{
    [Obsolete]

    public class LoadPermissionGroupChildrenException : ApiException
    {
        public LoadPermissionGroupChildrenException(string errorDescription, Exception innerException) : base(
            errorDescription, innerException) { }

        public LoadPermissionGroupChildrenException() { }
    }
}
