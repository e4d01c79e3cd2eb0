namespace MivaVex.SecurityManager.Base.BaseModels.ViewModelsSecurity
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.BaseModels.ViewModelsSecurity namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class BaseModelsViewModelsSecurityNamespace
    {
    }
}
