using MivaVex.SecurityManager.Base.Exceptions;


namespace MivaVex.SecurityManager.Business.Exceptions.MFALoad
{
    /// <summary>
    /// Occurs when there is error in connecting to server used to retrieve mfa status of users. Connecting fails due to invalid password.
    /// </summary>
    public class MFASnapshotNotLoadedException: MFAReportBaseException
    {
    }
}
