namespace MivaVex.SecurityManager.Base.Helpers.DateTimeHelpers
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Helpers.DateTimeHelpers namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class HelpersDateTimeHelpersNamespace
    {
    }
}
