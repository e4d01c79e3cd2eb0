namespace MivaVex.SecurityManager.Base.Helpers.Union
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Helpers.Union namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class HelpersUnionNamespace
    {
    }
}
