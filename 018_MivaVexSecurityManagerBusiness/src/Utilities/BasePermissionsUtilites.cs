/*
 * Converts permission enum values into BasePermission objects that carry a display name, a group,
 * a description and a sort order. GetBasePermissions delegates to getBasePermissions, which skips
 * the mask-like values in _permissionsNotInInterface and, for every other value, combines four
 * independent lookups: the _groupForPermission dictionary and three switch statements for name,
 * description and order. The four lookups must be kept in step, because a permission added to the
 * enum but missing from one of them gets empty text or order -1 there. All state is static and set
 * once at type initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Business.Governance.PermissionManagement;
using MivaVex.SecurityManager.SPO.Enums;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public class BasePermissionsUtilites
    {
        /// <summary>
        /// Returns a new list on every call, so callers may change it freely; a null sequence
        /// throws when the foreach starts enumerating it.
        /// </summary>
        public static List<BasePermission> GetBasePermissions(IEnumerable<PermissionTypesEnum> permissions)
        {
            return getBasePermissions(permissions);
        }

        /// <summary>
        /// These group names are public mutable statics that the dictionary initializer below
        /// reads. Static initializers run in textual order, so they must stay declared above
        /// _groupForPermission or the dictionary would store null groups; reassigning them later
        /// does not change the groups already stored.
        /// </summary>
        public static string ListPermissionsGroup = "List Permissions";
        public static string SitePermissionsGroup = "Site Permissions";
        /// <summary>
        /// Only these three group names exist, and every dictionary value is one of them.
        /// </summary>
        public static string PersonalPermissionsGroup = "Personal Permissions";

        /// <summary>
        /// Maps each of the 33 permissions shown in the interface to a group: 12 go to List
        /// Permissions, 18 to Site Permissions and 3 to Personal Permissions. The keys are the same
        /// 33 values that have cases in the name, description and order switches.
        /// </summary>
        private static readonly Dictionary<PermissionTypesEnum, string> _groupForPermission = new Dictionary<PermissionTypesEnum, string>
        {
            { PermissionTypesEnum.ViewListItems, ListPermissionsGroup },
            { PermissionTypesEnum.AddListItems, ListPermissionsGroup },
            { PermissionTypesEnum.EditListItems, ListPermissionsGroup },
            { PermissionTypesEnum.DeleteListItems, ListPermissionsGroup },
            { PermissionTypesEnum.ApproveItems, ListPermissionsGroup },
            { PermissionTypesEnum.OpenItems, ListPermissionsGroup },
            { PermissionTypesEnum.ViewVersions, ListPermissionsGroup },
            { PermissionTypesEnum.DeleteVersions, ListPermissionsGroup },
            { PermissionTypesEnum.CancelCheckout, ListPermissionsGroup },
            { PermissionTypesEnum.ManagePersonalViews, PersonalPermissionsGroup },
            { PermissionTypesEnum.ManageLists, ListPermissionsGroup },
            { PermissionTypesEnum.ViewFormPages, ListPermissionsGroup },
            { PermissionTypesEnum.Open, SitePermissionsGroup },
            { PermissionTypesEnum.ViewPages, SitePermissionsGroup },
            { PermissionTypesEnum.AddAndCustomizePages, SitePermissionsGroup },
            { PermissionTypesEnum.ApplyThemeAndBorder, SitePermissionsGroup },
            { PermissionTypesEnum.ApplyStyleSheets, SitePermissionsGroup },
            { PermissionTypesEnum.ViewUsageData, SitePermissionsGroup },
            { PermissionTypesEnum.CreateSSCSite, SitePermissionsGroup },
            { PermissionTypesEnum.ManageSubwebs, SitePermissionsGroup },
            { PermissionTypesEnum.CreateGroups, SitePermissionsGroup },
            { PermissionTypesEnum.ManagePermissions, SitePermissionsGroup },
            { PermissionTypesEnum.BrowseDirectories, SitePermissionsGroup },
            { PermissionTypesEnum.BrowseUserInfo, SitePermissionsGroup },
            { PermissionTypesEnum.AddDelPrivateWebParts, PersonalPermissionsGroup },
            { PermissionTypesEnum.UpdatePersonalWebParts, PersonalPermissionsGroup },
            { PermissionTypesEnum.ManageWeb, SitePermissionsGroup },
            { PermissionTypesEnum.UseClientIntegration, SitePermissionsGroup },
            { PermissionTypesEnum.UseRemoteAPIs, SitePermissionsGroup },
            { PermissionTypesEnum.ManageAlerts, SitePermissionsGroup },
            { PermissionTypesEnum.CreateAlerts, ListPermissionsGroup },
            { PermissionTypesEnum.EditMyUserInfo, SitePermissionsGroup },
            { PermissionTypesEnum.EnumeratePermissions, SitePermissionsGroup },
        };

        /// <summary>
        /// None of these values has an entry in any lookup, and filtering them here keeps them from
        /// becoming entries with empty text and order -1. The HashSet makes each check constant
        /// time.
        /// </summary>
        private static readonly HashSet<PermissionTypesEnum> _permissionsNotInInterface = new HashSet<PermissionTypesEnum>
        {
            PermissionTypesEnum.FullMask,
            PermissionTypesEnum.EmptyMask,
            PermissionTypesEnum.ViewAllContent,
            PermissionTypesEnum.ListFullMask
        };

        /// <summary>
        /// Keeps input order. Empty input gives an empty list, and a duplicate input value gives a
        /// duplicate entry. A value missing from the lookups still produces an entry, with empty
        /// name, group and description and order -1. For example, ViewListItems becomes "View Items" in
        /// "List Permissions" with order 5.
        /// </summary>
        private static List<BasePermission> getBasePermissions(IEnumerable<PermissionTypesEnum> permissions)
        {
            var basePermissions = new List<BasePermission>();
            // The input is enumerated exactly once, so a lazy sequence runs its producer only once
            // here.
            foreach (var permission in permissions)
            {
                // Skipping happens before construction, so an input made only of these values
                // yields an empty list.
                if (_permissionsNotInInterface.Contains(permission))
                    continue;

                // The four lookups run independently for each element, so a permission missing
                // from one of them still gets the values the others know.
                var basePermission = new BasePermission(GetBasePermissionName(permission),
                    getBasePermissionGroup(permission), getBasePermissionDescription(permission), permission, getBasePermissionOrder(permission));
                basePermissions.Add(basePermission);
            }

            return basePermissions;
        }

        /// <summary>
        /// Returns the group from _groupForPermission, or an empty string for a value without an
        /// entry instead of the KeyNotFoundException that the indexer alone would throw. For
        /// example, EditListItems gives "List Permissions" and ManagePersonalViews gives "Personal
        /// Permissions".
        /// </summary>
        private static string getBasePermissionGroup(PermissionTypesEnum permission)
        {
            if(_groupForPermission.ContainsKey(permission))
                return _groupForPermission[permission];

            return string.Empty;
        }

        /// <summary>
        /// Public so callers can label a single permission without building a BasePermission. The
        /// label differs from the enum name in several cases, for example CancelCheckout shows as
        /// "Override List Behaviors" and ManageSubwebs as "Create Subsites", so search by enum
        /// value rather than by text. Values without a case, including the four filtered mask
        /// values, return an empty string.
        /// </summary>
        public static string GetBasePermissionName(PermissionTypesEnum permission)
        {
            switch (permission)
            {
                case PermissionTypesEnum.ViewListItems:
                    return "View Items";

                case PermissionTypesEnum.AddListItems:
                    return "Add Items";

                case PermissionTypesEnum.EditListItems:
                    return "Edit Items";

                case PermissionTypesEnum.DeleteListItems:
                    return "Delete Items";

                case PermissionTypesEnum.ApproveItems:
                    return "Approve Items";

                case PermissionTypesEnum.OpenItems:
                    return "Open Items";

                case PermissionTypesEnum.ViewVersions:
                    return "View Versions";

                case PermissionTypesEnum.DeleteVersions:
                    return "Delete Versions";

                // CancelCheckout is displayed as "Override List Behaviors", and its order of 1
                // places it second in the list range.
                case PermissionTypesEnum.CancelCheckout:
                    return "Override List Behaviors";

                case PermissionTypesEnum.ManagePersonalViews:
                    return "Manage Personal Views";

                case PermissionTypesEnum.ManageLists:
                    return "Manage Lists";

                case PermissionTypesEnum.ViewFormPages:
                    return "View Application Pages";

                // Open is in the site group, while OpenItems above is in the list group; the two
                // are separate permissions with separate text.
                case PermissionTypesEnum.Open:
                    return "Open";

                case PermissionTypesEnum.ViewPages:
                    return "View Pages";

                case PermissionTypesEnum.AddAndCustomizePages:
                    return "Add and Customize Pages";

                case PermissionTypesEnum.ApplyThemeAndBorder:
                    return "Apply Themes and Border";

                case PermissionTypesEnum.ApplyStyleSheets:
                    return "Apply Style Sheets";

                case PermissionTypesEnum.ViewUsageData:
                    return "View Usage Data";

                case PermissionTypesEnum.CreateSSCSite:
                    return "Use Self-Service Site Creation";

                case PermissionTypesEnum.ManageSubwebs:
                    return "Create Subsites";

                case PermissionTypesEnum.CreateGroups:
                    return "Create Groups";

                case PermissionTypesEnum.ManagePermissions:
                    return "Manage Permissions";

                case PermissionTypesEnum.BrowseDirectories:
                    return "Browse Directories";

                case PermissionTypesEnum.BrowseUserInfo:
                    return "Browse User Information";

                case PermissionTypesEnum.AddDelPrivateWebParts:
                    return "Add/Remove Personal Web Parts";

                case PermissionTypesEnum.UpdatePersonalWebParts:
                    return "Update Personal Web Parts";

                case PermissionTypesEnum.ManageWeb:
                    return "Manage Web Site";

                case PermissionTypesEnum.UseClientIntegration:
                    return "Use Client Integration Features";

                case PermissionTypesEnum.UseRemoteAPIs:
                    return "Use Remote Interfaces";

                case PermissionTypesEnum.ManageAlerts:
                    return "Manage Alerts";

                case PermissionTypesEnum.CreateAlerts:
                    return "Create Alerts";

                case PermissionTypesEnum.EditMyUserInfo:
                    return "Edit Personal User Information";

                case PermissionTypesEnum.EnumeratePermissions:
                    return "Enumerate Permissions";

                // Reached by the mask values and by any enum value added later without a case;
                // getBasePermissions still emits an entry for the latter, with this empty name.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gives the long help text for each of the 33 interface permissions, in the same case
        /// order as the name switch. Changing the text here affects only the description shown for
        /// a permission, not its grouping or ordering, and an unknown value yields an empty string.
        /// </summary>
        private static string getBasePermissionDescription(PermissionTypesEnum permission)
        {
            switch (permission)
            {
                case PermissionTypesEnum.ViewListItems:
                    return "View items in lists, documents in document libraries, and view Web discussion comments.";

                case PermissionTypesEnum.AddListItems:
                    return "Add items to lists, add documents to document libraries, and add Web discussion comments.";

                case PermissionTypesEnum.EditListItems:
                    return "Edit items in lists, edit documents in document libraries, edit Web discussion comments in documents, and customize Web Part Pages in document libraries.";

                case PermissionTypesEnum.DeleteListItems:
                    return "Delete items from a list, documents from a document library, and Web discussion comments in documents.";

                case PermissionTypesEnum.ApproveItems:
                    return "Approve a minor version of a list item or document.";

                case PermissionTypesEnum.OpenItems:
                    return "View the source of documents with server-side file handlers.";

                case PermissionTypesEnum.ViewVersions:
                    return "View past versions of a list item or document.";

                case PermissionTypesEnum.DeleteVersions:
                    return "Delete past versions of a list item or document.";

                case PermissionTypesEnum.CancelCheckout:
                    return "Discard or check in a document which is checked out to another user.";

                case PermissionTypesEnum.ManagePersonalViews:
                    return "Create, change, and delete personal views of lists.";

                case PermissionTypesEnum.ManageLists:
                    return "Create and delete lists, add or remove columns in a list, and add or remove public views of a list.";

                case PermissionTypesEnum.ViewFormPages:
                    return "View forms, views, and application pages, and enumerate lists.";

                case PermissionTypesEnum.Open:
                    return "Allow users to open a Web site, list, or folder to access items inside that container.";

                case PermissionTypesEnum.ViewPages:
                    return "View pages in a Web site.";

                case PermissionTypesEnum.AddAndCustomizePages:
                    // This text contains a non-ASCII en dash, so any output must use an encoding
                    // that can represent it.
                    return "Add, change, or delete HTML pages or Web Part Pages, and edit the Web site using a Windows SharePoint Services–compatible editor.";

                case PermissionTypesEnum.ApplyThemeAndBorder:
                    return "Apply a theme or borders to the entire Web site.";

                case PermissionTypesEnum.ApplyStyleSheets:
                    return "Apply a style sheet (.css file) to the Web site.";

                case PermissionTypesEnum.ViewUsageData:
                    return "View reports on Web site usage.";

                case PermissionTypesEnum.CreateSSCSite:
                    return "Create a Web site using Self-Service Site Creation.";

                case PermissionTypesEnum.ManageSubwebs:
                    return "Create subsites such as team sites, Meeting Workspace sites, and Document Workspace sites.";

                case PermissionTypesEnum.CreateGroups:
                    return "Create a group of users that can be used anywhere within the site collection.";

                case PermissionTypesEnum.ManagePermissions:
                    return "Create and change permission levels on the Web site and assign permissions to users and groups.";

                case PermissionTypesEnum.BrowseDirectories:
                    return "Enumerate files and folders in a Web site using Microsoft Office SharePoint Designer 2007 and WebDAV interfaces.";

                case PermissionTypesEnum.BrowseUserInfo:
                    return "View information about users of the Web site.";

                case PermissionTypesEnum.AddDelPrivateWebParts:
                    return "Add or remove personal Web Parts on a Web Part Page.";

                case PermissionTypesEnum.UpdatePersonalWebParts:
                    return "Update Web Parts to display personalized information.";

                case PermissionTypesEnum.ManageWeb:
                    return "Grant the ability to perform all administration tasks for the Web site as well as manage content.";

                case PermissionTypesEnum.UseClientIntegration:
                    return "Use features that launch client applications; otherwise, users must work on documents locally and upload changes. ";

                case PermissionTypesEnum.UseRemoteAPIs:
                    return "Use SOAP, WebDAV, or Microsoft Office SharePoint Designer 2007 interfaces to access the Web site.";

                case PermissionTypesEnum.ManageAlerts:
                    return "Manage alerts for all users of the Web site.";

                case PermissionTypesEnum.CreateAlerts:
                    return "Create email alerts.";

                case PermissionTypesEnum.EditMyUserInfo:
                    return "Allows a user to change his or her user information, such as adding a picture.";

                case PermissionTypesEnum.EnumeratePermissions:
                    return "Enumerate permissions on the Web site, list, folder, document, or list item.";

                // Empty text lets an unlisted permission still produce an entry instead of
                // failing.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gives the sort key for display. The 33 cases use each value from 0 to 32 exactly once,
        /// and the groups occupy contiguous ranges: list permissions 0 to 11, site permissions 12
        /// to 29 and personal permissions 30 to 32, so sorting by order also keeps each group
        /// together. For example, ManageLists is 0 and comes before CancelCheckout at 1 and
        /// AddListItems at 2. A new permission needs a value that keeps its group's range
        /// contiguous, shifting later values if necessary.
        /// </summary>
        private static int getBasePermissionOrder(PermissionTypesEnum permission)
        {
            switch (permission)
            {
                case PermissionTypesEnum.ViewListItems:
                    // ViewListItems comes after the add, edit and delete entries (2 to 4) rather
                    // than first.
                    return 5;

                case PermissionTypesEnum.AddListItems:
                    return 2;

                case PermissionTypesEnum.EditListItems:
                    return 3;

                case PermissionTypesEnum.DeleteListItems:
                    return 4;

                case PermissionTypesEnum.ApproveItems:
                    return 6;

                case PermissionTypesEnum.OpenItems:
                    return 7;

                case PermissionTypesEnum.ViewVersions:
                    return 8;

                case PermissionTypesEnum.DeleteVersions:
                    return 9;

                case PermissionTypesEnum.CancelCheckout:
                    return 1;

                case PermissionTypesEnum.ManagePersonalViews:
                    // Personal-group entries take the top three values, 30 to 32, after every
                    // site-group value.
                    return 30;

                case PermissionTypesEnum.ManageLists:
                    // As the lowest value, ManageLists leads the list group.
                    return 0;

                case PermissionTypesEnum.ViewFormPages:
                    return 11;

                case PermissionTypesEnum.Open:
                    // Open is 28, near the end of the site range, not at its start.
                    return 28;

                case PermissionTypesEnum.ViewPages:
                    return 22;

                case PermissionTypesEnum.AddAndCustomizePages:
                    return 16;

                case PermissionTypesEnum.ApplyThemeAndBorder:
                    return 17;

                case PermissionTypesEnum.ApplyStyleSheets:
                    return 18;

                case PermissionTypesEnum.ViewUsageData:
                    return 13;

                case PermissionTypesEnum.CreateSSCSite:
                    return 21;

                case PermissionTypesEnum.ManageSubwebs:
                    return 14;

                case PermissionTypesEnum.CreateGroups:
                    return 19;

                case PermissionTypesEnum.ManagePermissions:
                    // ManagePermissions opens the site range at 12.
                    return 12;

                case PermissionTypesEnum.BrowseDirectories:
                    return 20;

                case PermissionTypesEnum.BrowseUserInfo:
                    return 24;

                case PermissionTypesEnum.AddDelPrivateWebParts:
                    return 31;

                case PermissionTypesEnum.UpdatePersonalWebParts:
                    return 32;

                case PermissionTypesEnum.ManageWeb:
                    return 15;

                case PermissionTypesEnum.UseClientIntegration:
                    return 27;

                case PermissionTypesEnum.UseRemoteAPIs:
                    return 26;

                case PermissionTypesEnum.ManageAlerts:
                    return 25;

                case PermissionTypesEnum.CreateAlerts:
                    // CreateAlerts is in the list group, so it takes 10, inside the list range of
                    // 0 to 11.
                    return 10;

                case PermissionTypesEnum.EditMyUserInfo:
                    return 29;

                case PermissionTypesEnum.EnumeratePermissions:
                    return 23;

                // In an ascending sort, -1 places an unknown permission before every known one.
                default:
                    return -1;
            }
        }
    }
}
