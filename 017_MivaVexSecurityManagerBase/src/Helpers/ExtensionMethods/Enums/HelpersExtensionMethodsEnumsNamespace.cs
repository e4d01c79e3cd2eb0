namespace MivaVex.SecurityManager.Base.Helpers.ExtensionMethods.Enums
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Helpers.ExtensionMethods.Enums namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class HelpersExtensionMethodsEnumsNamespace
    {
    }
}
