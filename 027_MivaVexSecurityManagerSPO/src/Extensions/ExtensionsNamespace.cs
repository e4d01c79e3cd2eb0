namespace MivaVex.SecurityManager.SPO.Extensions
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class ExtensionsNamespace
    {
    }
}
