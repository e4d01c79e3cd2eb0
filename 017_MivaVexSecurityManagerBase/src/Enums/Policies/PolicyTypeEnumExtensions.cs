/*
 * Maps policy types to the task category that owns them through one static dictionary of read-only
 * lists, which is queried in both directions. BelongsToCategory looks up the list of one category,
 * and GetTaskCategory scans all the lists for the policy type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.Base.Enums.Policies
{
    public static class PolicyTypeEnumExtensions
    {
        /// <summary>
        /// Four categories; LifecycleManagement has an empty list, so no policy type belongs to it.
        /// Each listed policy type appears in exactly one list.
        /// </summary>
        private static readonly Dictionary<TaskCategoryEnum, System.Collections.ObjectModel.ReadOnlyCollection<PolicyTypeEnum>> _policyTypesPerCategoryDictionary = new Dictionary<TaskCategoryEnum, System.Collections.ObjectModel.ReadOnlyCollection<PolicyTypeEnum>>
        {
            {
                TaskCategoryEnum.PolicyOwnership, new List<PolicyTypeEnum>
                {
                    PolicyTypeEnum.MaxGroupOwners,
                    PolicyTypeEnum.MinGroupOwners,
                    PolicyTypeEnum.OrphanedGroupsAndTeams,
                }.AsReadOnly()
            },
            {
                TaskCategoryEnum.PolicyExternalUsersExpiration, new List<PolicyTypeEnum>
                {
                    PolicyTypeEnum.ExternalUsersExpiration
                }.AsReadOnly()
            },
            {
                TaskCategoryEnum.PermissionOverview, new List<PolicyTypeEnum>
                {
                    PolicyTypeEnum.PermissionsReview,
                }.AsReadOnly()
            },
            {
                TaskCategoryEnum.LifecycleManagement,
                new List<PolicyTypeEnum>{}.AsReadOnly()
            }
        };
        
        public static bool BelongsToCategory(this PolicyTypeEnum policyType, TaskCategoryEnum taskCategory)
        {
            // The indexer throws KeyNotFoundException for a category that is not one of the four
            // keys, rather than returning false.
            return _policyTypesPerCategoryDictionary[taskCategory].Contains(policyType);
        }

        public static TaskCategoryEnum GetTaskCategory(this PolicyTypeEnum policyType)
        {
            // For example, MinGroupOwners returns PolicyOwnership; a type found in no list makes
            // First throw InvalidOperationException.
            return _policyTypesPerCategoryDictionary.First(x => x.Value.Contains(policyType)).Key;
        }
    }
}
