using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions.MFALoad
{
    /// <summary>
    /// Occurs when there is unresolved exception during retrieving MFA data
    /// </summary>
    public class MFASnapshotErrorException : MFAReportBaseException
    {
        /// <summary>
        /// Passes a null inner exception, so only the fixed prerequisite text reaches the caller.
        /// </summary>
        public MFASnapshotErrorException() :base("Failed to load Multi-Factor Authentication information. In order to use this report the following prerequisites need to be satisfied: PowerShell version 3.0 and the latest MSOnline PowerShell module installed.", null){}
    }
}
