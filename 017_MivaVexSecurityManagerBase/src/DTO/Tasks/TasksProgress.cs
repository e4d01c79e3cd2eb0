/*
 * Holds a completed-of-total pair, such as 3 of 10.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class TasksProgress
    {
        /// <summary>
        /// The only constructor, so every instance starts with both values; both remain settable
        /// afterwards.
        /// </summary>
        public TasksProgress(int completed, int total)
        {
            Completed = completed;
            Total = total;
        }

        public int Completed { get; set; }

        public int Total { get; set; }
    }
}
