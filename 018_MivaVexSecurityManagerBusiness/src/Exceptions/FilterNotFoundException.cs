/*
 * Exception taking a Guid; it carries the default exception message.
 */
using System;


namespace MivaVex.SecurityManager.Business.Exceptions
{
    public class FilterNotFoundException : Exception
    {
        public FilterNotFoundException(Guid filterGuid)
        {
        }
    }
}
