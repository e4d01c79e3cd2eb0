namespace MivaVex.SecurityManager.Base.Enums.Documents
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Enums.Documents namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class EnumsDocumentsNamespace
    {
    }
}
