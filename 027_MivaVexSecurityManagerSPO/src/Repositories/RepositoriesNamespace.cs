namespace MivaVex.SecurityManager.SPO.Repositories
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class RepositoriesNamespace
    {
    }
}
