namespace MivaVex.SecurityManager.Base.Enums.PolicyReports
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class EnumsPolicyReportsNamespace
    {
    }
}
