/*
 * Supplies a list's field set for loading and fetches every item of a list. The field set depends
 * on the ambient load profile. Under Structure it keeps only identity, location and type fields,
 * and role assignments are added only outside that profile and only when asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.SPO.Enums;

namespace MivaVex.SecurityManager.SPO.Model
{
	public partial class ClientList
	{
		/// <summary>
		/// The fields the list's properties read without loading them. Lists with unique
		/// permissions (includeRoleAssignments) also get their role assignments with member and
		/// bindings.
		/// </summary>
		public static Expression<Func<Microsoft.SharePoint.Client.List, object>>[] GetIncludeExpression(bool includeRoleAssignments = false)
		{
			var includeExpressions = new List<Expression<Func<Microsoft.SharePoint.Client.List, object>>>();
			includeExpressions.Add(l => l.Id);
			includeExpressions.Add(l => l.Title);
			// Loads just the root folder's server-relative URL rather than the whole folder.
			includeExpressions.Add(l => l.RootFolder.ServerRelativeUrl);
			includeExpressions.Add(l => l.ItemCount);
			includeExpressions.Add(l => l.BaseType);
			includeExpressions.Add(l => l.BaseTemplate);
			includeExpressions.Add(l => l.HasUniqueRoleAssignments);

			// Under Structure, passing includeRoleAssignments as true still adds nothing, because
			// the role assignment branch sits inside this one.
			if (SharePointClientProfileScope.LoadProfile != ClientLoadProfileEnum.Structure)
			{
				includeExpressions.Add(l => l.Created);
				includeExpressions.Add(l => l.LastItemModifiedDate);
				includeExpressions.Add(l => l.EnableVersioning);
				includeExpressions.Add(l => l.EnableMinorVersions);
				includeExpressions.Add(l => l.EnableModeration);
				includeExpressions.Add(l => l.ForceCheckout);
				includeExpressions.Add(l => l.DraftVersionVisibility);
				includeExpressions.Add(l => l.OnQuickLaunch);

				if (includeRoleAssignments)
				{
					includeExpressions.Add(l => l.RoleAssignments.Include(ra => ra.PrincipalId, ra => ra.Member, ra => ra.RoleDefinitionBindings));
				}
			}

			return includeExpressions.ToArray();
		}

		/// <summary>
		/// All items of the given list, in one request.
		/// </summary>
		public ListItemCollection GetListItemCollection(Microsoft.SharePoint.Client.List list)
		{
			// Unlike the paged loaders, this reads the whole list with a single query and request.
			var items = list.GetItems(CamlQuery.CreateAllItemsQuery());
			_context.Load(items);
			// The collection holds items only after this returns.
			_context.ExecuteQueryCustomMivaVex();
			return items;
		}
	}
}
