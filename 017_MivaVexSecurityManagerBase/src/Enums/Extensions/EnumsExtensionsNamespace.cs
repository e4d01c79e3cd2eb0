namespace MivaVex.SecurityManager.Base.Enums.Extensions
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Enums.Extensions namespace, which callers name in a
    /// using line but take nothing from.
    /// </summary>
    internal static class EnumsExtensionsNamespace
    {
    }
}
