/*
 * Parameterless exception without a message, identified only by its type.
 */
using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    public class LocalDbInstanceNotAccessibleException: Exception
    {
        public LocalDbInstanceNotAccessibleException() : base () { }
    }
}
