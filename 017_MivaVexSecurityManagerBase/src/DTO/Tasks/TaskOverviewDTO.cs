/*
 * Wraps a task list together with an integer-keyed lookup of enabled task categories.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class TaskOverviewDTO
    {
        public TaskOverviewDTO(IEnumerable<TaskDTO> tasks)
        {
            this.Tasks = tasks;
        }

        public Dictionary<int, bool> EnabledTaskCategoriesLookup { get; set; }


        /// <summary>
        /// Set only through the constructor and read-only afterwards, while the lookup stays
        /// settable.
        /// </summary>
        public IEnumerable<TaskDTO> Tasks { get; } 
    }
}
