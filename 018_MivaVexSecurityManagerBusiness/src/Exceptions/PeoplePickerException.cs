/*
 * Obsolete API exception for people picker failures, created either empty or from a description
 * and the underlying exception.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    [Obsolete]

    public class PeoplePickerException : ApiException
    {
        public PeoplePickerException(string errorDescription, Exception innerException) : base(errorDescription,
            innerException) { }

        public PeoplePickerException() { }
    }
}
