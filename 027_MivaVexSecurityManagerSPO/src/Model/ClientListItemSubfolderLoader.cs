using Microsoft.SharePoint.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Utilities;
using System.Xml;

namespace MivaVex.SecurityManager.SPO.Model
{
    /// <summary>
    /// Extension class for loading data from a specific ClientCSOMListItem's subfolders
    /// </summary>
    internal partial class ClientListItemSubfolderLoader : ClientListItemLoaderBase
    {

        /// <summary>
        /// The list item from which we load the sub folders from
        /// </summary>
        private readonly ClientCSOMListItem _listItem;
        
        /// <summary>
        /// Constructor of the class
        /// </summary>
        /// <param name="context"></param>
        /// <param name="list"></param>
        /// <param name="listItem"></param>
        public ClientListItemSubfolderLoader(ClientContext context, ClientList list, ClientCSOMListItem listItem) : base(context, list)
        {
            // The base constructor already assigns these fields.
            _context = context;
            _list = list;
            _listItem = listItem;
        }

        #region Public loader functions

        /// <summary>
        /// Returns all ClientListItems from the list of ClientSite
        /// </summary>
        /// <returns></returns>
        public override List<ClientListItem> LoadItems()
        {
            return loadListItemsInternal(true);
        }
        /// <summary>
        /// Returns all ClientListItems from the list of ClientSite
        /// </summary>
        /// <returns></returns>
        public override List<ClientListItem> LoadItemsNonRecursive()
        {
            return loadListItemsInternal(false);
        }
        #endregion

        #region Internal logic

        /// <summary>
        /// Creates a CAML Query
        /// </summary>
        /// <param name="rowLimit"></param>
        /// <param name="viewFields"></param>
        /// <returns></returns>
        private CamlQuery createGetSubItemsQuery(int rowLimit, bool recursiveAll, params string[] viewFields)
        {
            // The row limit must be positive, and the field list may be empty but not null.
            if (rowLimit <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(rowLimit));
            }
            if (viewFields == null)
            {
                throw new ArgumentNullException(nameof(viewFields));
            }

            CamlQuery query = new CamlQuery();
            StringBuilder sb = new StringBuilder();
            using (var writer = System.Xml.XmlWriter.Create(sb, new XmlWriterSettings() { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("View");

                if (recursiveAll)
                {
                    // RecursiveAll returns files and folders at every depth below the folder.
                    writer.WriteAttributeString("Scope", "RecursiveAll");
                }

                if (viewFields.Length > 0)
                {
                    writer.WriteStartElement("ViewFields");
                    foreach (string viewField in viewFields)
                    {
                        // Empty names are skipped, so a ViewFields element may end up with no
                        // children.
                        if (!string.IsNullOrEmpty(viewField))
                        {
                            writer.WriteStartElement("FieldRef");
                            writer.WriteAttributeString("Name", viewField);
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }

                // Invariant culture keeps the number free of culture-specific formatting.
                writer.WriteElementString("RowLimit", rowLimit.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
                writer.Close();
                query.ViewXml = sb.ToString();
            }
            // Scopes the query to the subfolder rather than the list root.
            query.FolderServerRelativeUrl = _listItem.Url;
            return query;
        }
        
        
        private List<ClientListItem> loadListItemsInternal(bool recursive)
        {
            List<ClientListItem> listItems = new List<ClientListItem>();

            // Empty lists and discussion boards return an empty list without a query.
            if (_list.ItemCount == 0 || _list.BaseTemplate == (int)ClientBaseTemplate.DiscussionBoard)
            {
                //no items in the list.. return empty collection
                return listItems;
            }

            try
            {
                //load all folders from root recursively
                //so we know which folders have unique permissions from the get-go
                var items = getListItems(recursive);
                foreach (var item in items)
                {
                    var listItem = item.Value;
                    listItems.Add(listItem);
                    if (listItem.ObjectType == SharePointObjectTypeEnum.Folder)
                    {
                        // Caches folder URL to ID for later lookup.
                        _list.AddToFoldersCache(listItem.Url, listItem.ID);
                    }
                }

                return listItems;

            } catch (Exception exc)
            {
                LogManager.WriteException(exc, "Failed at loading list items for list: " + _list.Title + " (" + _list.AbsoluteUrl + ")\n"
                    );
                return listItems;
            }
        }
        #endregion
    }
}
