namespace MivaVex.SecurityManager.Base.Reports
{
    /// <summary>
    /// Information about a report filter. Callers name the type only, no member yet.
    /// </summary>
    public class FilterInformation
    {
    }
}
