/*
 * Keeps the role definitions known to the crawl in a dictionary keyed by SharePoint role ID and
 * queues each definition for insertion. ProcessRoleDefinitions loads a site's root web
 * definitions, and EnsureRoleDefinition, used by RoleAssignmentsManager, resolves a binding by ID,
 * falling back to the current web's definitions on a miss. The dictionary is never cleared here,
 * so it spans every site processed by the same instance.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces;
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.Permissions;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.Permissions
{
    internal class RoleDefinitionsManager : IRoleDefinitionCache
    {
        private readonly CommitableCache<ISharePointRoleCrawlerEntry> _commitableCache;
        private readonly Dictionary<int, SPDocKitRoleDefinition> _siteRoles = new Dictionary<int, SPDocKitRoleDefinition>();

        public RoleDefinitionsManager(CommitableCache<ISharePointRoleCrawlerEntry> commitableCache)
        {
            _commitableCache = commitableCache;
        }

        public void ProcessRoleDefinitions(ClientSite site)
        {
            var roleDefinitions = new List<ISharePointRoleCrawlerEntry>();

            foreach (var roleDefinition in site.RootWeb.RoleDefinitions)
            {
                // Indexer assignment overwrites an existing ID instead of throwing, and the
                // definition is queued again even if it was already known.
                _siteRoles[roleDefinition.ID] = roleDefinition;

                roleDefinitions.Add(new SharePointRoleCrawlerEntry
                {
                    Title = roleDefinition.Name,
                    BasePermissionsID = roleDefinition.BasePermissionsId,
                    Description = roleDefinition.Description,
                    SPID = roleDefinition.ID
                });
            }

            
            _commitableCache.AddItems(roleDefinitions);
        }

        /// <summary>
        /// Returns the stored definition rather than the argument. On a miss every definition of
        /// currentWeb not yet in the dictionary is added and queued: with IDs 5 and 9 cached and a
        /// web holding 5, 9 and 12, only 12 is added, and the second lookup returns it or null if
        /// the ID is still absent.
        /// </summary>
        public SPDocKitRoleDefinition EnsureRoleDefinition(SPDocKitRoleDefinition roleDefinition, ClientWeb currentWeb)
        {
            if (_siteRoles.ContainsKey(roleDefinition.ID))
                return _siteRoles[roleDefinition.ID];
            foreach (var newRoleDef in currentWeb.RoleDefinitions)
            {
                if (_siteRoles.ContainsKey(newRoleDef.ID))
                    continue;

                _siteRoles[newRoleDef.ID] = newRoleDef;
                var toInsert = new SharePointRoleCrawlerEntry
                {
                    Title = newRoleDef.Name,
                    BasePermissionsID = newRoleDef.BasePermissionsId,
                    Description = newRoleDef.Description,
                    SPID = newRoleDef.ID
                };

                _commitableCache.AddItem(toInsert);
            }

			if (_siteRoles.ContainsKey(roleDefinition.ID))
				return _siteRoles[roleDefinition.ID];
			return null;
        }

        private class SharePointRoleCrawlerEntry : ISharePointRoleCrawlerEntry
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public int SPID { get; set; }
            public long BasePermissionsID { get; set; }
        }
    }
}
