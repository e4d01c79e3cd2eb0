/*
 * Adds a count of targeted sites to the inherited task category, target type and parameters.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class ExtendedTaskTargetOptionsDTO : TaskTargetOptionsDTO
    {
        public int TargetedSitesCount { get; set; }
    }
}
