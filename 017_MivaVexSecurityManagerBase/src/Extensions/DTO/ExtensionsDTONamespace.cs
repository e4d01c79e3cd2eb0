namespace MivaVex.SecurityManager.Base.Extensions.DTO
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Extensions.DTO namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class ExtensionsDTONamespace
    {
    }
}
