namespace MivaVex.SecurityManager.Base.Models
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Models namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class ModelsNamespace
    {
    }
}
