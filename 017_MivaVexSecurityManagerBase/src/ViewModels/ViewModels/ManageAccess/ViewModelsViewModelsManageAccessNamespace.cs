namespace MivaVex.SecurityManager.Base.ViewModels.ViewModels.ManageAccess
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class ViewModelsViewModelsManageAccessNamespace
    {
    }
}
