namespace MivaVex.SecurityManager.Base.Models.RemoteModels
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Models.RemoteModels namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class ModelsRemoteModelsNamespace
    {
    }
}
