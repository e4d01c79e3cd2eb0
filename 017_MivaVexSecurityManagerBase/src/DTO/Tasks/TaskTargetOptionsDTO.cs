/*
 * Describes what a task of a given category targets: a target type plus optional parameters held
 * as a string.
 */
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class TaskTargetOptionsDTO
    {
        public TaskCategoryEnum TaskCategory { get; set; }

        public TaskTargetTypeEnum TargetType { get; set; }

        [TypeScriptIsNullable]
        public string TargetParameters { get; set; }
    }
}
