using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions.MFALoad
{
    /// <summary>
    /// Occurs when the current tenant does not support Multi Factor Authentication.
    /// </summary>
    public class MFANotSupportedException:MFAReportBaseException
    {
       
    }
}
