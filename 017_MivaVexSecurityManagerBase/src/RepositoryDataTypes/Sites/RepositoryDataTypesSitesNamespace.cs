namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Sites
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class RepositoryDataTypesSitesNamespace
    {
    }
}
