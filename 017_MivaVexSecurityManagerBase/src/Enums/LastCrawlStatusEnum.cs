using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum LastCrawlStatusEnum
    {
        Ok = 0,
        Error = 1
    }
}
