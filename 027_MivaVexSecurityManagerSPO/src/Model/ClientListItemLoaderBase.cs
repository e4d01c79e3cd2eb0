using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.Utilities;
using System.Collections.Generic;
using MivaVex.SecurityManager.SPO.Enums;

namespace MivaVex.SecurityManager.SPO.Model
{
    /// <summary>
    /// Base for loaders that return items of one list.
    /// </summary>
    internal abstract class ClientListItemLoaderBase
    {
        /// <summary>
        /// Specifies how many items to return from the list in one query
        /// </summary>
        public const int INT_MaxItemsToReturn = 5000;

        /// <summary>
        /// Timeout in miliseconds for webrequests
        /// </summary>
        public const int INT_TimeoutInMiliseconds = 600000;

        /// <summary>
        /// Two minuted timeout in miliseconds
        /// </summary>
        public const int INT_TwoMinuteTimeoutInMiliseconds = 120000;

        /// <summary>
        /// Five minute timeout as integer
        /// </summary>
        public const int INT_FiveMinuteTimeoutInMiliseconds = 300000;

        /// <summary>
        /// The client context through which we will be performing throughout the loader
        /// </summary>
        protected ClientContext _context;

        /// <summary>
        /// Specifies from which ClientList to load items
        /// </summary>
        protected ClientList _list;

        /// <summary>
        /// Loads list items
        /// </summary>
        /// <returns></returns>
        public abstract List<ClientListItem> LoadItems();

        /// <summary>
        /// Loads items but not recursive
        /// </summary>
        /// <returns></returns>
        public abstract List<ClientListItem> LoadItemsNonRecursive();
        

        /// <summary>
        /// Empty and unused here.
        /// </summary>
        private static string CSOMUniqueItemsRequest = "";

        protected ClientListItemLoaderBase(ClientContext context, ClientList list)
        {
            _context = context;
            _list = list;
        }
    }
}
