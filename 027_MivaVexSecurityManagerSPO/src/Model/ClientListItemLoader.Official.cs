using System.Collections.Generic;
using Microsoft.SharePoint.Client;

namespace MivaVex.SecurityManager.SPO.Model
{
	internal partial class ClientListItemLoader
	{
		/// <summary>
		/// Loads the items of the whole list through the client object model, a page of
		/// INT_MaxItemsToReturn at a time, each page starting where the previous one's position
		/// says. Only the unique-permissions pass asks for role assignments.
		/// </summary>
		private void loadListItemsOfficialMethod(Dictionary<int, ClientListItem> allListItems, bool retrieveOnlyUnique)
		{
			var query = new CamlQuery();
			query.ViewXml = retrieveOnlyUnique
				? "<View Scope='RecursiveAll'><Query><Where><Neq><FieldRef Name='HasUniqueRoleAssignments' /><Value Type='Boolean'>0</Value></Neq></Where></Query><RowLimit>" + INT_MaxItemsToReturn + "</RowLimit></View>"
				: "<View Scope='RecursiveAll'><RowLimit>" + INT_MaxItemsToReturn + "</RowLimit></View>";

			loadPages(query, retrieveOnlyUnique, allListItems);
		}

		/// <summary>
		/// The items directly in the list's root folder, keyed by ID.
		/// </summary>
		private Dictionary<int, ClientListItem> loadListItemsNonRecursive()
		{
			var items = new Dictionary<int, ClientListItem>();
			loadPages(createAllFirstLevelItemsQuery(INT_MaxItemsToReturn), false, items);
			return items;
		}

		private void loadPages(CamlQuery query, bool includeRoleAssignments, Dictionary<int, ClientListItem> allListItems)
		{
			ListItemCollectionPosition position = null;
			do
			{
				query.ListItemCollectionPosition = position;
				var items = _list.List.GetItems(query);
				var includeExpression = ClientCSOMListItem.GetIncludeExpression(includeRoleAssignments);
				// The position is loaded with the page; a null position means the last page was read.
				_context.Load(items, z => z.ListItemCollectionPosition, z => z.Include(includeExpression));
				_context.ExecuteQueryCustomMivaVex();

				position = items.ListItemCollectionPosition;
				foreach (var item in items)
				{
					allListItems[item.Id] = new ClientCSOMListItem(_list, item, _context);
				}
			} while (position != null);
		}
	}
}
