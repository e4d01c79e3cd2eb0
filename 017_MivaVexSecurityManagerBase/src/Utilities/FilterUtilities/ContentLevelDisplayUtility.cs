/*
 * Maps each content display level to the integer ids of the object types shown at that level. The
 * levels are cumulative: each adds one deeper type to the previous level's list, from Site (site
 * collection and web) up to ListItem (all five types). The table is built once in the static
 * initializer, and the extension method only looks values up in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.SPO;

namespace MivaVex.SecurityManager.Base.Utilities.FilterUtilities
{
    public static class ContentLevelDisplayUtility
    {
        /// <summary>
        /// Enum values are cast to int and wrapped read-only, so every caller receives the same
        /// shared list instance and cannot change it.
        /// </summary>
        static readonly Dictionary<ContentLevelDisplayEnum, IReadOnlyList<int>> _contentLevelToSpObject = new()
        {
            [ContentLevelDisplayEnum.Site] = new List<SharePointObjectTypeEnum>
            {
                SharePointObjectTypeEnum.SiteCollection,
                SharePointObjectTypeEnum.Web
            }.Cast<int>().ToList().AsReadOnly(),
            [ContentLevelDisplayEnum.List] = new List<SharePointObjectTypeEnum>
            {
                SharePointObjectTypeEnum.SiteCollection,
                SharePointObjectTypeEnum.Web,
                SharePointObjectTypeEnum.List
            }.Cast<int>().ToList().AsReadOnly(),
            [ContentLevelDisplayEnum.Folder] = new List<SharePointObjectTypeEnum>
            {
                SharePointObjectTypeEnum.SiteCollection,
                SharePointObjectTypeEnum.Web,
                SharePointObjectTypeEnum.List,
                SharePointObjectTypeEnum.Folder
            }.Cast<int>().ToList().AsReadOnly(),
            [ContentLevelDisplayEnum.ListItem] = new List<SharePointObjectTypeEnum>
            {
                SharePointObjectTypeEnum.SiteCollection,
                SharePointObjectTypeEnum.Web,
                SharePointObjectTypeEnum.List,
                SharePointObjectTypeEnum.Folder,
                SharePointObjectTypeEnum.ListItem
            }.Cast<int>().ToList().AsReadOnly()
        };

        /// <summary>
        /// For example, Folder returns the ids of SiteCollection, Web, List and Folder, in that
        /// order.
        /// </summary>
        public static IReadOnlyList<int> ToSharePointObjectTypeIds(this ContentLevelDisplayEnum contentLevelDisplay)
        {
            if (_contentLevelToSpObject.TryGetValue(contentLevelDisplay, out var result))
                return result;
            // Any level without an entry, such as an undefined enum value, raises
            // ArgumentOutOfRangeException carrying that value.
            throw new ArgumentOutOfRangeException(nameof(contentLevelDisplay), contentLevelDisplay, null);
        }
    }
}
