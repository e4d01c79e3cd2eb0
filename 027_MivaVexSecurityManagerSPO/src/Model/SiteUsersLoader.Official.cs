/*
 * Loads a web's site users in one request and wraps each one as a ClientUser. The two entry
 * methods differ only in their include set, and one of them adds the Azure AD object id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.SharePoint.Client;

namespace MivaVex.SecurityManager.SPO.Model
{
	internal partial class SiteUsersLoader
	{
		private List<ClientUser> loadSiteUsersOfficialMethod()
		{
			return loadSiteUsers(ClientUser.GetIncludeExpression());
		}

		/// <summary>
		/// Also asks for each user's Azure AD object id.
		/// </summary>
		private List<ClientUser> loadSiteUsersOfficialMethodWithAADObjectID()
		{
			return loadSiteUsers(ClientUser.GetIncludeExpressionWithAad());
		}

		private List<ClientUser> loadSiteUsers(Expression<Func<User, object>>[] includeExpression)
		{
			var siteUsers = _web.Web.SiteUsers;
			// Include restricts each user to the fields in the given expressions.
			_context.Load(siteUsers, users => users.Include(includeExpression));
			_context.ExecuteQueryCustomMivaVex();
			return siteUsers.Select(u => new ClientUser(u, _context)).ToList();
		}
	}
}
