using System.Collections.Generic;
using Microsoft.SharePoint.Client;

namespace MivaVex.SecurityManager.SPO.Model
{
    internal partial class ClientListItemSubfolderLoader
    {
        /// <summary>
        /// The items below the folder (at every depth when recursive), keyed by ID, read a page of
        /// INT_MaxItemsToReturn at a time until the server gives no further position.
        /// </summary>
        private Dictionary<int, ClientListItem> getListItems(bool recursive)
        {
            var result = new Dictionary<int, ClientListItem>();
            var query = createGetSubItemsQuery(INT_MaxItemsToReturn, recursive);
            ListItemCollectionPosition position = null;
            do
            {
                query.ListItemCollectionPosition = position;
                var items = _list.List.GetItems(query);
                var includeExpression = ClientCSOMListItem.GetIncludeExpression(false);
                _context.Load(items, z => z.ListItemCollectionPosition, z => z.Include(includeExpression));
                _context.ExecuteQueryCustomMivaVex();

                position = items.ListItemCollectionPosition;
                foreach (var item in items)
                {
                    result[item.Id] = new ClientCSOMListItem(_list, item, _context);
                }
            } while (position != null);

            return result;
        }
    }
}
