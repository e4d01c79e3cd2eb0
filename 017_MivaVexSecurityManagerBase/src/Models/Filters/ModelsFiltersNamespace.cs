namespace MivaVex.SecurityManager.Base.Models.Filters
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Models.Filters namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class ModelsFiltersNamespace
    {
    }
}
