namespace MivaVex.SecurityManager.Base.Enums
{
    /// <summary>
    /// Severity of a log entry. Callers name the type only, no value yet.
    /// </summary>
    public enum LogLevel
    {
    }
}
