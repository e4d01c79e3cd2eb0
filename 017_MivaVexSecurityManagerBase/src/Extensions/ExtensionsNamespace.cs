namespace MivaVex.SecurityManager.Base.Extensions
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Extensions namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class ExtensionsNamespace
    {
    }
}
