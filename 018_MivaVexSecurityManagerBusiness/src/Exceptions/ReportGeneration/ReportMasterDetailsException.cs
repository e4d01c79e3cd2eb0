using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions.ReportGeneration
{
    /// <summary>
    /// Carries no message; the type alone marks the failure.
    /// </summary>
    [Obsolete]
    public class ReportMasterDetailsException : ApiException
    {
        /// <summary>
        /// Initializes a new instance of the ReportMasterDetailsException class.
        /// </summary>
        public ReportMasterDetailsException()
        {
        }
    }
}
