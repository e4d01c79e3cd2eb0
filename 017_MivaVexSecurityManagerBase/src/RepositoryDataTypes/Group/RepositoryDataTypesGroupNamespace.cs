namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Group
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.RepositoryDataTypes.Group namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class RepositoryDataTypesGroupNamespace
    {
    }
}
