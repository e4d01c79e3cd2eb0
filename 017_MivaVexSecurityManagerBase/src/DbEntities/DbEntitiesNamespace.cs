namespace MivaVex.SecurityManager.Base.DbEntities
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.DbEntities namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class DbEntitiesNamespace
    {
    }
}
