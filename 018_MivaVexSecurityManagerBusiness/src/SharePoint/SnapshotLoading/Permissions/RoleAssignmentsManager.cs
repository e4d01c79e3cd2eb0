/*
 * Converts the role assignments of a securable SharePoint object into crawler entries, one per
 * principal and role definition, and queues them in a CommitableCache. Only objects with unique
 * role assignments are handled; principals the system principals service ignores and guest, system
 * and web-only limited access roles are skipped. Each role definition is resolved through
 * IRoleDefinitionCache, which may queue newly found definitions, and its ID becomes the entry's
 * RoleSPID. Failures are logged with the object's URL and rethrown.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces;
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.Permissions;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.Permissions
{
    internal class RoleAssignmentsManager
    {
        private readonly CommitableCache<ISharePointSiteRoleAssignmentsCrawlerEntry> _commitableCache;
        private readonly ISystemPrincipalsService _systemPrincipalsService;
        private readonly IRoleDefinitionCache _roleDefinitionCache;

        public RoleAssignmentsManager(CommitableCache<ISharePointSiteRoleAssignmentsCrawlerEntry> commitableCache,
            IRoleDefinitionCache roleDefinitionCache, ISystemPrincipalsService systemPrincipalsService)
        {
            _commitableCache = commitableCache;
            _roleDefinitionCache = roleDefinitionCache;
            _systemPrincipalsService = systemPrincipalsService;
        }

        public void ProcessRoleAssignments(ClientSecurableObject spSecurable)
        {
            // Objects that inherit permissions produce no entries here.
            if (!spSecurable.HasUniqueRoleAssignments)
                return;

            try
            {
                var spObjectGuid = spSecurable.ID;
                var roleAssignments = new List<ISharePointSiteRoleAssignmentsCrawlerEntry>();

                foreach (var spRolesForPrincipal in spSecurable.RoleAssignments)
                {
                    if (_systemPrincipalsService.ShouldIgnorePrincipal(spRolesForPrincipal.Member))
                        continue;

                    var spPrincipalID = spRolesForPrincipal.Member.ID;

                    foreach (var roleDef in spRolesForPrincipal.RoleDefinitionBindings)
                    {
                        if (roleDef.IsGuestRole || roleDef.IsSystemRole || roleDef.IsWebOnlyLimitedAccessRole)
                            continue;
                        
                        // May scan the current web's role definitions when the binding's ID is not
                        // cached yet; a null result means the ID was not found there either, and
                        // the binding is dropped.
                        var dbRoleDefinition =  _roleDefinitionCache.EnsureRoleDefinition(roleDef, spSecurable.CurrentWeb);

                        if (dbRoleDefinition == null)
                            continue;

                        roleAssignments.Add(new SharePointSiteRoleAssignmentsCrawlerEntry
                        {
                            RoleSPID = dbRoleDefinition.ID, 
                            PrincipalSharePointID = spPrincipalID, 
                            SharePointObjectGuid = spObjectGuid
                        });
                    }
                }

                // Entries are queued only after the whole object is processed, so an exception
                // midway queues nothing for this object.
                _commitableCache.AddItems(roleAssignments);
            }
            catch (Exception ex)
            {
                var roleAssignmentInfo = string.Empty;

                // The message names the URL for a web, list or list item; any other securable type
                // logs an empty message.
                if (spSecurable is ClientWeb)
                    roleAssignmentInfo = "An error occurred while fetching role assignments on '" +
                                         ((ClientWeb) (spSecurable as ClientWeb)).AbsoluteUrl + "'";
                else if (spSecurable is ClientList)
                    roleAssignmentInfo = "An error occurred while fetching role assignments on '" +
                                         ((ClientList) (spSecurable as ClientList)).AbsoluteUrl + "'";
                else if (spSecurable is ClientListItem)
                    roleAssignmentInfo = "An error occurred while fetching role assignments on '" +
                                         ((ClientListItem) (spSecurable as ClientListItem)).AbsoluteUrl + "'";

                LogManager.WriteException(ex, roleAssignmentInfo, true);
                // throw; rethrows the original exception with its stack trace, so the caller still
                // sees the failure after logging.
                throw;
            }
        }

        private class SharePointSiteRoleAssignmentsCrawlerEntry : ISharePointSiteRoleAssignmentsCrawlerEntry
        {
            public Guid SharePointObjectGuid { get; set; }
            public int PrincipalSharePointID { get; set; }
            public int RoleSPID { get; set; }
        }
    }
}
