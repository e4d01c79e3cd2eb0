/*
 * SharePoint object kinds from -1 to 9 with no 0. Most carry a display description that their
 * aliases repeat, but File to OtherFolders and File's aliases carry none.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Helpers;
using System.ComponentModel;

namespace MivaVex.SecurityManager.Base.Enums.SPO
{
    [TypeScript]
    public enum SharePointObjectTypeEnum
    {
        [Description("")]
        Other = -1,
        /// <summary>
        /// SiteCollection is 1, Web to Folder follow as 2 to 6, and File's explicit 7 continues
        /// them. Since 0 is unnamed, default(SharePointObjectTypeEnum) is not Other.
        /// </summary>
        [Description("Site")]
        SiteCollection = 1,
        [Description("Subsite")]
        Web,
        [Description("List")]
        List,
        [Description("List Item")]
        ListItem,
        [Description("Tenant")]
        Tenant,
        [Description("Folder")]
        Folder,
        File = 7,
        PnPFolder = 8,
        OtherFolders = 9,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Site")] Site = SiteCollection,
        [Description("Site")] SITECOLLECTION = SiteCollection,
        [Description("Subsite")] WEB = Web,
        [Description("List Item")] Item = ListItem,
        [Description("List Item")] SPListItem = ListItem,
        [Description("Folder")] SPListFolder = Folder,
        [Description("List")] ListInstance = List,
        [Description("List")] DocLibrary = List,
        [Description("")] NotDefined = Other,
        [Description("")] Unknown = Other,
        Document = File,
        FileOrDocument = File
    }
}
