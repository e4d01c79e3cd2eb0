using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Tasks
{
    /// <summary>
    /// Dynamic is 2; 0 is not defined.
    /// </summary>
    [TypeScript]
    public enum TaskTargetTypeEnum
    {
        Specific = 1,
        Dynamic,

        // Names other parts use for the members above: each stands for the same value.
        SpecificSite = Specific,
        DynamicSiteTarget = Dynamic
    }
}
