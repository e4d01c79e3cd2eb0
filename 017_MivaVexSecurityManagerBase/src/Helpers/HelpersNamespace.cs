namespace MivaVex.SecurityManager.Base.Helpers
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Helpers namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class HelpersNamespace
    {
    }
}
