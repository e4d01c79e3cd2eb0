using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.SPO.AsyncSharePoint.Model
{
    public partial class ClientWebAsync
    {
        /// <summary>
        /// Loads in one round trip what the web's properties read: its fields, site users, role
        /// definitions and, when asked, its role assignments with member and bindings. Until it
        /// has run, those properties throw.
        /// </summary>
        public async Task InitializeAsync(bool includeRoleAssignments)
        {
            var includeExpressions = new List<Expression<Func<Web, object>>>
            {
                w => w.Id,
                w => w.Title,
                w => w.Url,
                w => w.Created,
                w => w.LastItemModifiedDate,
                w => w.HasUniqueRoleAssignments,
                w => w.RoleDefinitions
            };

            if (includeRoleAssignments)
            {
                includeExpressions.Add(w => w.RoleAssignments.Include(ra => ra.PrincipalId, ra => ra.Member, ra => ra.RoleDefinitionBindings));
            }

            _clientContext.Load(_web, includeExpressions.ToArray());
            _clientContext.Load(_web.SiteUsers, users => users.Include(ClientUser.GetIncludeExpression()));
            await _clientContext.ExecuteQueryCustomMivaVexAsync();

            IsInitialized = true;
        }
    }
}
