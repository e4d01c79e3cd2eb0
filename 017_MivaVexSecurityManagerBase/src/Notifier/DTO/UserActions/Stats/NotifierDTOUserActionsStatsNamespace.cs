namespace MivaVex.SecurityManager.Base.Notifier.DTO.UserActions.Stats
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class NotifierDTOUserActionsStatsNamespace
    {
    }
}
