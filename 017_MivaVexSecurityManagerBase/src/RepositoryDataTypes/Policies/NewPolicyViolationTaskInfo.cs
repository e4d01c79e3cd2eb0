/*
 * Carries what is needed to create tasks for a policy violation: resolver IDs, a task category,
 * and the requested and due times in UTC, all set through the one constructor.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies
{
    public class NewPolicyViolationTaskInfo
    {
        public IEnumerable<int> ResolverIds { get; set; }
        public TaskCategoryEnum TaskCategory { get; set; }
        public DateTime RequestedOnUTC { get; set; }
        public DateTime DueDateUTC { get; set; }

        /// <summary>
        /// Stores each argument as given, with no checks. A null resolverIds is kept, and a
        /// deferred query is evaluated again each time it is enumerated. DateTime Kind is not
        /// checked. The setters stay public, so values can change after construction.
        /// </summary>
        public NewPolicyViolationTaskInfo(IEnumerable<int> resolverIds, 
                                              TaskCategoryEnum taskCategory, 
                                              DateTime requestedOnUTC, 
                                              DateTime dueDateUTC)
        {
            ResolverIds = resolverIds;
            TaskCategory = taskCategory;
            RequestedOnUTC = requestedOnUTC;
            DueDateUTC = dueDateUTC;
        }
    }
}
