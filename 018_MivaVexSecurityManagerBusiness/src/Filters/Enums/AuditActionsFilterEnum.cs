/*
 * Audit action filter choices numbered 0–10 and tagged with the TypeScript attribute. Each has a
 * short lowercase Description label except SpoSettingChangedByAdmin. All is 0, so an unset filter
 * reads as All, while None sits at 6 rather than 0.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Filters.Enums
{
    [TypeScript]
    public enum AuditActionsFilterEnum
    {   
        [Description("all")]
        All = 0,

        [Description("all sharing")]
        AllSharing = 1,

        [Description("external sharing")]
        ExternalSharing = 2,

        [Description("file and page")]
        FileAndPage = 3,

        [Description("specific")]
        Specific = 4,

        [Description("exchange")]
        Exchange = 5,

        [Description("none")]
        None = 6,

        [Description("all configuration")]
        AllConfigurationOperations = 7,

        [Description("all tracking")]
        AllTrackingOperations = 8,

        [Description("SharePoint setting changed by admin")]
        SpoSettingChangedByAdmin = 9,

        [Description("source object")]
        SourceObject = 10,
    }
}
