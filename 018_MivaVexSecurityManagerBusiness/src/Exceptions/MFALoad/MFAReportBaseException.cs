/*
 * Abstract base for MFA report exceptions; both constructors are protected, so only derived
 * classes can create one.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions.MFALoad
{
    public abstract class MFAReportBaseException : ApiException
    {
        protected MFAReportBaseException() : base()
        {
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor above, because C#
        /// prefers the overload that needs no default values filled in.
        /// </summary>
        protected MFAReportBaseException(string message = "", Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
