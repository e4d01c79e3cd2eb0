/*
 * Abstract API exception base for reports that cannot be produced; subclasses supply specific
 * cases.
 */
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions.ReportGeneration
{
    public abstract class ReportNotSupportedExceptionBase :ApiException
    {
        protected ReportNotSupportedExceptionBase() : base()
        {
        }
    }
}
