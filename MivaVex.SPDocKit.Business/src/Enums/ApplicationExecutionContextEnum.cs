namespace MivaVex.SPDocKit.Business.Enums
{
    /// <summary>
    /// Which program the application's code runs in.
    /// </summary>
    public enum ApplicationExecutionContextEnum
    {
        Server = 0,
        RunningService = 1
    }
}
