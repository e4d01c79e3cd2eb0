/*
 * Defines an obsolete API exception for failures when editing group settings, holding a
 * description and the underlying cause.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    [Obsolete]

    public class EditGroupSettingsException : ApiException
    {
        public EditGroupSettingsException(string errorDescription, Exception innerException) : base(errorDescription, innerException) { }
        public EditGroupSettingsException() { }
    }
}
