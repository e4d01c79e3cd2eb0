/*
 * Names the icons the PDF HTML export can draw. Each member carries, in its Description attribute,
 * the CSS class string of its SVG icon. Most content kinds come in pairs, such as Folder and
 * FolderBroken, each with its own class.
 */
using System.ComponentModel;

namespace MivaVex.SecurityManager.Reports.Export.PDF.HtmlHelpers
{
    public enum HtmlIconsEnum
    {
        /// <summary>
        /// Values are implicit and count from 0 in declaration order (CheckIcon 0, AlertTriangle 1,
        /// Chevron 2), so inserting a member renumbers every member after it.
        /// </summary>
        [Description("svg-icon-check")]
        CheckIcon,

        [Description("svg-icon-alertTriangle")]
        AlertTriangle,

        [Description("svg-icon-chevron")]
        Chevron,

        [Description("svg-icon-siteCollection")]
        SiteCollection,

        /// <summary>
        /// GroupSite and O365Group share this class, so looking up a member from its Description
        /// string cannot tell them apart.
        /// </summary>
        [Description("svg-icon-o365Group")]
        GroupSite,

        [Description("svg-icon-oneDrive")]
        OneDrive,

        [Description("svg-icon-subsite")]
        Subsite,

        [Description("svg-icon-subsiteBroken")]
        SubsiteBroken,

        [Description("svg-icon-folder")]
        Folder,

        [Description("svg-icon-folderBroken")]
        FolderBroken,

        [Description("svg-icon-icon")]
        Icon,

        [Description("svg-icon-iconBroken")]
        IconBroken,

        [Description("svg-icon-list")]
        List,

        [Description("svg-icon-listBroken")]
        ListBroken,

        [Description("svg-icon-documentLibrary")]
        DocumentLibrary,

        [Description("svg-icon-documentLibraryBroken")]
        DocumentLibraryBroken,

        [Description("svg-icon-calendar")]	
        Calendar,

        [Description("svg-icon-calendarBroken")]
        CalendarBroken,

        [Description("svg-icon-task")]
        Task,

        [Description("svg-icon-taskBroken")]
        TaskBroken,

        [Description("svg-icon-user")]
        User,

        [Description("svg-icon-groupAD")]
        SecurityGroup,

        [Description("svg-icon-distributionList")]
        DistributionList,

        [Description("svg-icon-mailEnabledSecurity")]
        MailEnabledSecurity,

        [Description("svg-icon-groupSP")]
        SharePointGroup,

        [Description("svg-icon-siteAdministrators")]
        SiteAdmins,

        /// <summary>
        /// The class name here does not follow the member name, so code that reads the Description
        /// gets the permissionsRestore icon for SharingLinks.
        /// </summary>
        [Description("svg-icon-permissionsRestore")]
        SharingLinks,

        [Description("svg-icon-sameAsParent")]
        SpecialGroupSameAsParent,
        
        [Description("svg-icon-admin")]
        AdminRole,

        [Description("svg-icon-teamGroup")]
        TeamGroup,

        [Description("svg-icon-o365Group")]
        O365Group,

        [Description("svg-icon-lockPoint")]
        PrivateChannel,

        [Description("svg-icon-file")]
        File,

        [Description("svg-icon-fileBroken")]
        FileUniquePermissions,
    }
}
