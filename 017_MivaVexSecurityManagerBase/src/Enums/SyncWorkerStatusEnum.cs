namespace MivaVex.SecurityManager.Base.Enums
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    /// <summary>
    /// Zero means working normally, so a default value reads as healthy.
    /// </summary>
    [TypeScript]
    public enum SyncWorkerStatusEnum
    {
        WorkingOk = 0,
        MultipleFailures = 1,
        // The names the callers set and read for a worker that stopped succeeding.
        NotWorking = MultipleFailures,
        Issues = MultipleFailures
    }
}
