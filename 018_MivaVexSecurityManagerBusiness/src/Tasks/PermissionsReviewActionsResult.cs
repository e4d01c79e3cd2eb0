/*
 * Collects row action names per site id. The helper's adders append to one list per id, creating
 * it on first use, and callers read the lists back by id.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Business.Tasks
{
    public class PermissionsReviewActionsResult
    {
        private readonly Dictionary<int, List<string>> _actionsPerSiteId;

        public PermissionsReviewActionsResult()
        {
            _actionsPerSiteId = new Dictionary<int, List<string>>();
        }

        /// <summary>
        /// Returns the stored list itself for a known id, or a new empty list for an id that has no
        /// actions.
        /// </summary>
        public IEnumerable<string> GetActionsBySiteId(int siteId)
        {
            if (_actionsPerSiteId.ContainsKey(siteId))
            {
                return _actionsPerSiteId[siteId];
            }
            return new List<string>();
        }

        internal void AddGlobalAdminActions(IEnumerable<int> siteIds)
        {
            foreach (var id in siteIds)
            {
                if (!_actionsPerSiteId.ContainsKey(id))
                {
                    _actionsPerSiteId[id] = new List<string>();
                }

                // A site id passed twice gets the action twice, because duplicates are not
                // removed.
                _actionsPerSiteId[id].Add(RowActions.CreateManualPermissionsReview);
            }
        }

        internal void AddOwnerSiteAction(int siteId)
        {
            if (!_actionsPerSiteId.ContainsKey(siteId))
            {
                _actionsPerSiteId[siteId] = new List<string>();
            }

            _actionsPerSiteId[siteId].Add(RowActions.GoToLatestPermissionsReviewForSite);
        }
    }
}
