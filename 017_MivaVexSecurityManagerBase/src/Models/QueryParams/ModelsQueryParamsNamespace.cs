namespace MivaVex.SecurityManager.Base.Models.QueryParams
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Models.QueryParams namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class ModelsQueryParamsNamespace
    {
    }
}
