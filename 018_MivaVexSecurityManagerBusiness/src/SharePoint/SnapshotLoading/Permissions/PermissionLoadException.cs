/*
 * Exception that pairs a message with the underlying exception that caused it.
 */
using System;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.Permissions
{
    public class PermissionLoadException : Exception
    {
        /// <summary>
        /// The base constructor keeps the cause available as InnerException.
        /// </summary>
        public PermissionLoadException(string message, Exception ex) : base(message, ex)
        {
            
        }

    }
}
