namespace MivaVex.Common.WindowsEventLog
{
    /// <summary>
    /// Gives the application details that are appended to every exception written to the event log.
    /// </summary>
    public interface IApplicationInfoInitializer
    {
        string GetApplicationInfo();
    }
}
