/*
 * Groups inactive content task entries by TaskId into a dictionary that is built once, in the
 * constructor.
 */
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;

namespace MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions
{
    public class InactiveContentTaskCreationResult : BaseTaskCreationResult
    {
        public readonly Dictionary<int, List<ExtendedInactiveContentTaskEntry>> InactiveContentReviewsByTask;

        public InactiveContentTaskCreationResult(IEnumerable<ExtendedInactiveContentTaskEntry> inactiveContentTasks)
        {
            // GroupBy keeps input order within each group, so entries with TaskIds 3, 5, 3 give
            // {3: [first, third], 5: [second]}. A null input throws ArgumentNullException.
            InactiveContentReviewsByTask = inactiveContentTasks.GroupBy(x => x.TaskId)
                                                               .ToDictionary(x => x.Key, x => x.ToList());
        }
    }
}
