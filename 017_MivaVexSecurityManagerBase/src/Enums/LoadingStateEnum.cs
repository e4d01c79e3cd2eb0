using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum LoadingStateEnum
    {
        PendingFirstCrawl = 0,
        QueuedForRefresh = 1,
        QueuedForPriorityRefresh = 2,
        Idle = 3,
        InProgress = 4,

        // Names other parts use for the members above: each stands for the same value.
        NotStarted = PendingFirstCrawl
    }
}
