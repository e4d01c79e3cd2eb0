/*
 * Stores a permissions review id and sorts the given task entries into lists keyed by TaskId,
 * building the dictionary in the constructor.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;

namespace MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions
{
    public class PermissionsReviewTaskCreationResult : BaseTaskCreationResult
    {
        public readonly int PermissionsReviewId;

        /// <summary>
        /// The dictionary is created at declaration so the constructor loop can add to it; readonly
        /// fixes the reference, but its contents stay mutable.
        /// </summary>
        public readonly Dictionary<int, List<PermissionsReviewTaskEntry>> PermissionsReviewsByTask =
            new Dictionary<int, List<PermissionsReviewTaskEntry>>();

        public PermissionsReviewTaskCreationResult(int permissionsReviewId,
                                                   IEnumerable<PermissionsReviewTaskEntry> reviewTaskEntries)
        {
            PermissionsReviewId = permissionsReviewId;

            foreach (var item in reviewTaskEntries)
            {
                // A list is created the first time a TaskId appears, so entries with ids 2, 2, 4
                // give key 2 with two entries and key 4 with one, each list in input order.
                if (!PermissionsReviewsByTask.ContainsKey(item.TaskId))
                {
                    PermissionsReviewsByTask.Add(item.TaskId, new List<PermissionsReviewTaskEntry>());
                }

                PermissionsReviewsByTask[item.TaskId].Add(item);
            }
        }
    }
}
