namespace MivaVex.SecurityManager.Base.Helpers.Constants
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Helpers.Constants namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class HelpersConstantsNamespace
    {
    }
}
