/*
 * Raised for a CSOM ErrorInfo object; its message joins the error type name, message and code with
 * spaces.
 */
using System;

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon.CSOM
{
    public class CSOMException : Exception
    {
        public CSOMException(CSOMExceptionDetails details)
            : base(details.ErrorTypeName + " " + details.ErrorMessage + " " + details.ErrorCode)
        {
        }
    }
}
