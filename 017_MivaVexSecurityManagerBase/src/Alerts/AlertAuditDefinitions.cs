/*
 * Maps each alert type to the audit operation names that can raise it, and keeps those names as
 * static string properties. GetAuditEvents is a switch over AlertTypeEnum that builds a new list
 * from the properties below on every call, so a caller may change its list without affecting later
 * calls. Several alert types share one list, some lists combine many operations, and alert types
 * without a case get null. Changing a property's value changes every list that uses it.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Alerts;

namespace MivaVex.SecurityManager.Base.Alerts
{
    public static class AlertAuditDefinitions
    {
        /// <summary>
        /// Inside this class, bare names in the case bodies such as ChangedSharingPolicy or
        /// DeletedSite bind to the string properties below. The case labels are qualified with
        /// AlertTypeEnum, so a label and its result can share a name.
        /// </summary>
        public static List<string> GetAuditEvents(AlertTypeEnum alertType)
        {
            switch (alertType)
            {
                // Site admin changes cover both directions, so this one alert type returns two
                // operations, an added and a removed one.
                case AlertTypeEnum.SiteAdminChanges:
                    return new List<string>()
                    {
                        SiteCollectionAdminAdded,
                        SiteCollectionAdminRemoved
                    };
                // The ChangedSharingPolicy property yields "SharingPolicyChanged", so the returned
                // text does not match the property name.
                case AlertTypeEnum.ChangedSharingPolicy:
                    return new List<string>() { ChangedSharingPolicy };
                case AlertTypeEnum.CreatedSiteCollection:
                    return new List<string> { SiteCollectionCreated };
                case AlertTypeEnum.DeletedSite:
                    return new List<string> { DeletedSite  };
                // The renamed-site alert matches the "SiteRenameScheduled" operation; the
                // RenamedSite property's "SiteRenamed" is not in this list.
                case AlertTypeEnum.RenamedSite:
                    return new List<string>
                    {
                        SiteRenameScheduled
                    };
                case AlertTypeEnum.AddedUserOrGroupToSharePointGroup:
                    return new List<string>() { AddedUserOrGroupToSharePointGroup };
                case AlertTypeEnum.CreatedSharePointGroup:
                    return new List<string>() { CreatedSharePointGroup };
                case AlertTypeEnum.DeletedSharePointGroup:
                    return new List<string>() { DeletedSharePointGroup };
                case AlertTypeEnum.UpdatedSharePointGroup:
                    return new List<string>() { UpdatedGroup };
                case AlertTypeEnum.AccessedFile:
                    return new List<string>() { FileAccessed };
                case AlertTypeEnum.CheckedInFile:
                    return new List<string> { FileCheckedIn };
                case AlertTypeEnum.CheckedOutFile:
                    return new List<string> { FileCheckedOut };
                case AlertTypeEnum.CopiedFile:
                    return new List<string> { FileCopied };
                case AlertTypeEnum.MalwareDetectedInFile:
                    return new List<string> { FileMalwareDetected };
                case AlertTypeEnum.DownloadedFile:
                    return new List<string> { FileDownloaded };
                case AlertTypeEnum.MovedFile:
                    return new List<string> { FileMoved };
                case AlertTypeEnum.UploadedFile:
                    return new List<string> { FileUploaded };
                case AlertTypeEnum.CreatedFolder:
                    return new List<string> { FolderCreated };
                // One alert covers eight change operations: delete, modify, rename and restore,
                // each for files and for folders.
                case AlertTypeEnum.FileOrFolderChanged:
                    return new List<string>
                    {
                        FileDeleted, FileModified, FileRenamed, FileRestored,
                        FolderDeleted, FolderModified, FolderRenamed, FolderRestored
                    };
                // External user file activity is the same eight file and folder change operations
                // plus FileAccessed, which comes first. The list therefore has nine entries,
                // starting with "FileAccessed" and then "FileDeleted".
                case AlertTypeEnum.ExternalUserFileActivity:
                    return new List<string>
                    {
                        FileAccessed,
                        FileDeleted, FileModified, FileRenamed, FileRestored,
                        FolderDeleted, FolderModified, FolderRenamed, FolderRestored
                    };
                case AlertTypeEnum.AddedBotToTeam:
                    return new List<string> { BotAddedToTeam };
                case AlertTypeEnum.RemovedBotFromTeam:
                    return new List<string> { BotRemovedFromTeam };
                case AlertTypeEnum.AddedChannel:
                    return new List<string> { ChannelAdded };
                case AlertTypeEnum.DeletedChannel:
                    return new List<string> { ChannelDeleted };
                case AlertTypeEnum.AddedConnector:
                    return new List<string> { ConnectorAdded };
                case AlertTypeEnum.UpdatedConnector:
                    return new List<string> { ConnectorUpdated };
                case AlertTypeEnum.RemovedConnector:
                    return new List<string> { ConnectorRemoved };
                case AlertTypeEnum.AddedTab:
                    return new List<string> { TabAdded };
                case AlertTypeEnum.UpdatedTab:
                    return new List<string> { TabUpdated };
                case AlertTypeEnum.RemovedTab:
                    return new List<string> { TabRemoved };
                case AlertTypeEnum.CreatedTeam:
                    return new List<string> { TeamCreated };
                case AlertTypeEnum.DeletedTeam:
                    return new List<string> { TeamDeleted };
                case AlertTypeEnum.ChangedTeamSettings:
                    return new List<string> { TeamSettingChanged };
                case AlertTypeEnum.ChangedChannelSettings:
                    return new List<string> { ChannelSettingChanged };
                // Both sharing alert types fall through to one list of nine operations covering
                // anonymous, company and secure links plus SharingSet. Nothing in this list tells
                // internal sharing from external sharing.
                case AlertTypeEnum.SharedFileOrFolder:
                case AlertTypeEnum.SharedFileOrFolderExternally:
                    return new List<string>
                    {
                        AnonymousLinkCreated, AnonymousLinkUpdated, AnonymousLinkUsed,
                        CompanyLinkCreated, CompanyLinkUsed,
                        SecureLinkCreated, SecureLinkUpdated, AddedToSecureLink,
                        SharedFileFolderSite
                    };
                
                // Sharing with everyone matches only SharingSet, the last entry of the sharing
                // list above. This list is built with Add, but it gives the same one-item result
                // as the initializer form.
                case AlertTypeEnum.SharedWithEveryone:
                    var sharedWithEveryoneOptions = new List<string>();
                    sharedWithEveryoneOptions.Add(SharedFileFolderSite);
                    return sharedWithEveryoneOptions;
                // Group membership additions and removals each match two operations, one for
                // owners and one for members.
                case AlertTypeEnum.GroupAndTeamMembersAdded:
                    return new List<string> { AddOwnerToGroup, AddMemberToGroup };
                case AlertTypeEnum.GroupAndTeamMembersRemoved:
                    return new List<string> { RemoveOwnerFromGroup, RemoveMemberFromGroup };
                // Internal and external sign-ins share one operation name, as do failed sign-ins
                // below, so the returned lists alone cannot tell the two alert types apart.
                case AlertTypeEnum.UserLoggedIn:
                case AlertTypeEnum.ExternalUserLoggedIn:
                    return new List<string> { UserLoggedIn };
                case AlertTypeEnum.UserLoginFailed:
                case AlertTypeEnum.ExternalUserLoginFailed:
                    return new List<string> { UserLoginFailed };
                // User and role operations use sentence-case names with spaces, such as "Add
                // user", unlike the PascalCase file and team names.
                case AlertTypeEnum.AddedUser:
                    return new List<string> { AddUser };
                case AlertTypeEnum.DeletedUser:
                    return new List<string> { DeleteUser };
                case AlertTypeEnum.AddedUserToRole:
                    return new List<string> { AddMemberToRole };
                case AlertTypeEnum.RemovedUserFromRole:
                    return new List<string> { RemoveMemberFromRole };
                case AlertTypeEnum.CreatedList:
                    return new List<string> { ListCreated };
                case AlertTypeEnum.DeletedList:
                    return new List<string> { ListDeleted };
                // Alert types without a case here, including any new enum member, return null
                // rather than an empty list, so callers must check for null before iterating.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each property is expression-bodied and returns the same literal on every read. Because
        /// they are properties rather than const fields, they cannot be used as case labels or
        /// attribute arguments.
        /// </summary>
        public static string SiteCollectionAdminAdded => "SiteCollectionAdminAdded";
        public static string SiteCollectionAdminRemoved => "SiteCollectionAdminRemoved";
        public static string SiteCollectionCreated => "SiteCollectionCreated";
        public static string ChangedSharingPolicy => "SharingPolicyChanged";
        public static string DeletedSite => "SiteDeleted";
        public static string RenamedSite => "SiteRenamed";
        public static string SiteRenameScheduled => "SiteRenameScheduled";
        /// <summary>
        /// This property and AddedToSharePointGroup further down both return "AddedToGroup", so
        /// either name stands for the same operation.
        /// </summary>
        public static string AddedUserOrGroupToSharePointGroup => "AddedToGroup";
        public static string CreatedSharePointGroup => "GroupAdded";
        public static string DeletedSharePointGroup => "GroupRemoved";
        public static string UpdatedGroup => "GroupUpdated";
        public static string FileAccessed => "FileAccessed";
        public static string FileCheckedIn => "FileCheckedIn";
        public static string FileCheckedOut => "FileCheckedOut";
        public static string FileCopied => "FileCopied";
        public static string FileMalwareDetected => "FileMalwareDetected";
        public static string FileDownloaded => "FileDownloaded";
        public static string FileMoved => "FileMoved";
        public static string FileUploaded => "FileUploaded";
        public static string FolderCreated => "FolderCreated";
        public static string FileDeleted => "FileDeleted";
        public static string FileModified => "FileModified";
        public static string FileRenamed => "FileRenamed";
        public static string FileRestored => "FileRestored";
        public static string FolderDeleted => "FolderDeleted";
        public static string FolderModified => "FolderModified";
        public static string FolderRenamed => "FolderRenamed";
        public static string FolderRestored => "FolderRestored";
        public static string BotAddedToTeam => "BotAddedToTeam";
        public static string BotRemovedFromTeam => "BotRemovedFromTeam";
        public static string ChannelAdded => "ChannelAdded";
        public static string ChannelDeleted => "ChannelDeleted";
        public static string ConnectorAdded => "ConnectorAdded";
        public static string ConnectorUpdated => "ConnectorUpdated";
        public static string ConnectorRemoved => "ConnectorRemoved";
        public static string TabAdded => "TabAdded";
        public static string TabUpdated => "TabUpdated";
        public static string TabRemoved => "TabRemoved";
        public static string TeamCreated => "TeamCreated";
        public static string TeamDeleted => "TeamDeleted";
        public static string TeamSettingChanged => "TeamSettingChanged";
        public static string ChannelSettingChanged => "ChannelSettingChanged";
        public static string AnonymousLinkCreated => "AnonymousLinkCreated";
        public static string AnonymousLinkUpdated => "AnonymousLinkUpdated";
        public static string AnonymousLinkUsed => "AnonymousLinkUsed";
        public static string CompanyLinkCreated => "CompanyLinkCreated";
        public static string CompanyLinkUsed => "CompanyLinkUsed";
        /// <summary>
        /// SharedFileFolderSite returns "SharingSet". It is the only sharing name used both in the
        /// sharing lists and in the share-with-everyone list.
        /// </summary>
        public static string SharedFileFolderSite => "SharingSet";
        public static string AddedToSharePointGroup => "AddedToGroup";
        public static string UnsharedFileFolderSite => "SharingRevoked";
        public static string SecureLinkCreated => "SecureLinkCreated";
        public static string AddedToSecureLink => "AddedToSecureLink";
        public static string SecureLinkUpdated => "SecureLinkUpdated";
        /// <summary>
        /// The four group membership names are lower case with spaces, unlike most names here, so
        /// any comparison that checks case or spacing needs them exactly as written.
        /// </summary>
        public static string RemoveOwnerFromGroup => "remove owner from group";
        public static string RemoveMemberFromGroup => "remove member from group";
        public static string AddOwnerToGroup => "add owner to group";
        public static string AddMemberToGroup => "add member to group";
        public static string UserLoggedIn => "UserLoggedIn";
        public static string UserLoginFailed => "UserLoginFailed";
        public static string AddUser => "Add user";
        public static string DeleteUser => "Delete user";
        public static string AddMemberToRole => "Add member to role";
        public static string RemoveMemberFromRole => "Remove member from role";
        public static string ListCreated => "ListCreated";
        public static string ListDeleted => "ListDeleted";
    }
}
