/*
 * Obsolete API exception for report data errors, wrapping an inner exception with a description
 * that defaults to a generic report-generation message.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    [Obsolete]
    public class PermissionReportDataException: ApiException
    {
        public PermissionReportDataException(Exception innerException,string errorDescription= "There was an error while generating the report.") :base(errorDescription,innerException)
        {
        }

        public PermissionReportDataException()
        {
        }
    }
}
