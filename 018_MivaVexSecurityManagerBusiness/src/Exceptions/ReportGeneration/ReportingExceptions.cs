using System;
using System.Net;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions.ReportGeneration
{
    /// <summary>
    /// Obsolete case kept under the shared unsupported-report base.
    /// </summary>
    [Obsolete]
    public class ReportNotSupportedSp2010Exception : ReportNotSupportedExceptionBase
    {
        /// <summary>
        /// Initializes a new instance of the ReportNotSupportedSp2010Exception class.
        /// </summary>
        public ReportNotSupportedSp2010Exception()
        {
        }
    }

    /// <summary>
    /// Catchable through ReportNotSupportedExceptionBase together with the other unsupported-report
    /// cases.
    /// </summary>
    public class ReportNotSupportedInThisVersionOfApplicationException : ReportNotSupportedExceptionBase
    {
        /// <summary>
        /// Initializes a new instance of the ReportNotSupportedInThisVersionOfApplicationException class.
        /// </summary>
        public ReportNotSupportedInThisVersionOfApplicationException()
        {
        }
    }

    public class UnauthorizedReportGenerationException : ApiException
    {
        /// <summary>
        /// Reports HTTP 401 instead of the ApiException default.
        /// </summary>
        public override HttpStatusCode StatusCode => HttpStatusCode.Unauthorized;
        public UnauthorizedReportGenerationException()
        {
        }
    }
}
