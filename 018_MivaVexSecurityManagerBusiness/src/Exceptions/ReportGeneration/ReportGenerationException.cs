/*
 * Obsolete API exception for report generation failures, built either empty or around an inner
 * exception with a fixed message.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions.ReportGeneration
{
    [Obsolete]
    public class ReportGenerationException : ApiException
    {
        /// <summary>
        /// Initializes a new instance of the ReportGenerationException class.
        /// </summary>
        public ReportGenerationException()
        {
        }


        /// <summary>
        /// The message is fixed, so details of the failure are only reachable through the inner
        /// exception.
        /// </summary>
        public ReportGenerationException(Exception innerException) : base("There was an error while generating the report.",innerException)
        {
        }
    }
}
