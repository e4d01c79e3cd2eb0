using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum LastCrawlStatusEnum
    {
        Ok = 0,
        Error = 1,
        NotStarted = 2,

        // Names other parts use for the members above: each stands for the same value.
        Success = Ok
    }
}
