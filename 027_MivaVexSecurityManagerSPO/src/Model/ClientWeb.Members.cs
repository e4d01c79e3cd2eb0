/*
 * Gives the web its permission check, role assignment forwarding, load field set, cached site
 * groups and access request items. Under the LoadProcess profile a subweb hands SiteGroups to its
 * site collection's root web, so there only the root web loads and caches groups. Otherwise each
 * web loads its own groups on first read and again whenever _forceLoadSiteGroups is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.SPO.Enums;

namespace MivaVex.SecurityManager.SPO.Model
{
    public partial class ClientWeb
    {
        /// <summary>
        /// Null until SiteGroups first loads. Each reload replaces the list rather than editing it.
        /// </summary>
        private List<ClientGroup> _siteGroups;

        public override bool DoesUserHavePermissions(ClientUser user, BasePermissionsEnum permissions)
        {
            // Queued, then sent by the next line: one request per call, and the result is not
            // cached.
            var effective = _web.GetUserEffectivePermissions(user.LoginName);
            _context.ExecuteQueryCustomMivaVex();
            // Every permission in the mask must be granted, so a mask of 0 returns true.
            return EffectivePermissions.HasAll(effective.Value, permissions);
        }

        public override void AddRoleAssignment(SPDocKitRoleAssignment roleAssignment)
        {
            AddRoleAssignment(roleAssignment.Member, roleAssignment.RoleDefinitionBindings.ToList());
        }

        /// <summary>
        /// The fields the web's properties read without loading them. With role assignments (webs
        /// with unique permissions) each assignment comes with its member and bindings.
        /// </summary>
        public static Expression<Func<Web, object>>[] GetIncludeExpression(bool includeRoleAssignments)
        {
            var includeExpressions = new List<Expression<Func<Web, object>>>();
            includeExpressions.Add(w => w.Id);
            includeExpressions.Add(w => w.Title);
            includeExpressions.Add(w => w.Url);
            includeExpressions.Add(w => w.HasUniqueRoleAssignments);

            // The Structure profile keeps identity fields only, and role assignments then stay out
            // whatever the argument says.
            if (SharePointClientProfileScope.LoadProfile != ClientLoadProfileEnum.Structure)
            {
                includeExpressions.Add(w => w.Created);
                includeExpressions.Add(w => w.LastItemModifiedDate);
                includeExpressions.Add(w => w.WebTemplate);

                if (includeRoleAssignments)
                {
                    includeExpressions.Add(w => w.RoleAssignments.Include(ra => ra.PrincipalId, ra => ra.Member, ra => ra.RoleDefinitionBindings));
                }
            }

            return includeExpressions.ToArray();
        }

        public IEnumerable<ClientGroup> SiteGroups
        {
            get
            {
                //Site groups are maintained at the root web only
                if (SharePointClientProfileScope.LoadProfile == ClientLoadProfileEnum.LoadProcess)
                    if (!IsRootWeb)
                        return SiteCollection.RootWeb.SiteGroups;

                // Clearing the flag before the load means a single refresh request yields a single
                // reload, and later reads return the cache.
                if (_siteGroups == null || _forceLoadSiteGroups)
                {
                    _forceLoadSiteGroups = false;
                    _context.Load(_web.SiteGroups, groups => groups.Include(ClientGroup.IncludeExpression));
                    _context.ExecuteQueryCustomMivaVex();
                    // The wrapped groups are returned to every caller until the next reload.
                    _siteGroups = _web.SiteGroups.Select(g => new ClientGroup(g, _context)).ToList();
                }

                return _siteGroups;
            }
        }

        /// <summary>
        /// The items of the web's "Access Requests" list; null when the web has no such list.
        /// </summary>
        private ListItemCollection _getAccessRequests()
        {
            var list = GetListByName("Access Requests");
            // With no such list, the ?. stops before any query is made. Otherwise the whole list
            // is read in one request.
            return list?.GetListItemCollection(list.List);
        }
    }
}
