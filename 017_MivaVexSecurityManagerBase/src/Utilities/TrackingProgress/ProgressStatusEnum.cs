namespace MivaVex.SecurityManager.Base.Utilities.TrackingProgress
{
    /// <summary>
    /// Step states from Ok to InProgress, implicitly numbered zero to four in declared order.
    /// </summary>
    public enum ProgressStatusEnum
    {
        Ok,
        Warning,
        Error,
        Info,
        InProgress
    }
}
