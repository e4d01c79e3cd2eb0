/*
 * Builds a tree of audit actions from the management configuration cache for display. Operations
 * are grouped by category, and a category that is not itself an operation key becomes a top-level
 * node. Groups whose category is an operation key are nested first among themselves by
 * createChildTreeStructure. The remaining roots are then hung under the matching top-level action.
 * Each call creates new AuditAction objects, so the nesting changes only this call's tree.
 */
using MivaVex.SecurityManager.Business.Audit;
using System.Collections.Generic;
using System.Collections;
using MivaVex.SecurityManager.Business.Audit.Model;
using System.Linq;
using MivaVex.SecurityManager.Business.Audit.Enum;
using System;

namespace MivaVex.SecurityManager.Business.Filters.FilterImplementations
{
    public class AuditActionsFilter
    {
        /// <summary>
        /// Returns the top-level category nodes sorted by Category, as a deferred OrderBy.
        /// </summary>
        public IEnumerable LoadAuditActions(bool onlyCollectedActions, ManagementConfigurationOperationTypeEnum? actionType = null)
        {
            // With an action type, only that type's operations are used, and a type missing from
            // the dictionary throws KeyNotFoundException; without one, every configured operation
            // is used.
            var configurationActions = actionType != null ? ManagementConfigurationCache.Instance.OperationTypeConfigurationDictionary[actionType.Value] : ManagementConfigurationCache.Instance.OperationConfigurationDictionary.Values.ToList();
            configurationActions = onlyCollectedActions ? configurationActions.Where(action => action.Collect).ToList() : configurationActions;

            List<AuditAction> childActions = new List<AuditAction>();
            List<AuditActionsTreeData> parentActions = new List<AuditActionsTreeData>();

            // Grouping is by the Category string, so "Files" and "files" form separate groups.
            foreach (var activityGroup in configurationActions.GroupBy(action => action.Category))
            {
                var auditActions = activityGroup.Select(a => new AuditAction(a)).ToList();
                // A category that equals an operation key marks its actions as children of that
                // operation instead of forming a top-level node.
                if (ManagementConfigurationCache.Instance.OperationConfigurationDictionary.ContainsKey(activityGroup.Key))
                {
                    childActions.AddRange(auditActions);
                    continue;
                }

                // Top-level actions are sorted by DisplayName here, while children are appended
                // later in the order they are attached.
                parentActions.Add(new AuditActionsTreeData { Category = activityGroup.Key, Actions = auditActions.OrderBy(a => a.DisplayName).ToList() });
            }

            // Nests child actions whose parent is also a child action, leaving only roots in
            // childActions.
            childActions = createChildTreeStructure(childActions);

            foreach (var childAction in childActions)
            {
                foreach (var parentAction in parentActions)
                {
                    // Looks only at each category's direct Actions, not at nested children, and
                    // the break stops at the first category that matches; a child that matches no
                    // top-level action is left out of the result.
                    var parentActionChildrenList = parentAction.Actions.FirstOrDefault(x => x.Name == childAction.Category);
                    if (parentActionChildrenList != null)
                    {
                        parentActionChildrenList.Children.Add(childAction);
                        break;
                    }
                }
            }

            return parentActions.OrderBy(g => g.Category);
        }

        /// <summary>
        /// Attaches each action to the first action in the list whose Name equals its Category,
        /// removes the attached ones from the copy, and recurses while a pass removed anything.
        /// Example: [P(Name "Share", Category "Sharing"), C(Category "Share")] puts C under P,
        /// shrinks the list from 2 to 1, and the recursive call on [P] finds no match and returns
        /// [P].
        /// </summary>
        private List<AuditAction> createChildTreeStructure(List<AuditAction> childActions)
        {
            // Works on a copy so that removing from it does not disturb the loop over
            // childActions.
            var newActionsList = childActions.ToList();
            foreach (var childAction in childActions)
            {
                var parentAction = childActions.FirstOrDefault(x => x.Name == childAction.Category);

                if (parentAction != null)
                {
                    parentAction.Children.Add(childAction);
                    newActionsList.Remove(childAction);
                }
            }

            // A drop in count means some actions were nested, which triggers another pass over the
            // remaining ones.
            if (childActions.Count != newActionsList.Count)
            {
                newActionsList = createChildTreeStructure(newActionsList);
            }

            return newActionsList.OrderBy(c => c.DisplayName).ToList();
        }
    }

    public class AuditActionsTreeData
    {
        public string Category { get; set; }
        public List<AuditAction> Actions { get; set; }
    }

    public class AuditAction
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Category { get; set; }
        public bool Collect { get; set; }
        /// <summary>
        /// Initialised for every instance so that callers can Add children without a null check.
        /// </summary>
        public List<AuditAction> Children { get; set; } = new List<AuditAction>();

        public AuditAction(ManagementConfigurationOperation operation)
        {
            Name = operation.Name;
            DisplayName = operation.DisplayName;
            Category = operation.Category;
            Collect = operation.Collect;
        }
    }
}
