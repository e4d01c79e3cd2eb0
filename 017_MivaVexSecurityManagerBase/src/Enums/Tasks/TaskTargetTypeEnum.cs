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
        Dynamic
    }
}
