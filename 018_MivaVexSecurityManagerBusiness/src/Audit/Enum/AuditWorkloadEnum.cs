using System.ComponentModel;

namespace MivaVex.SecurityManager.Business.Audit.Enum
{
    /// <summary>
    /// The Workload of an Office 365 Management Activity API audit record; the description is the
    /// value the record holds.
    /// </summary>
    public enum AuditWorkloadEnum
    {
        [Description("SharePoint")]
        SharePoint = 0,
        [Description("OneDrive")]
        OneDrive = 1,
        [Description("AzureActiveDirectory")]
        AzureActiveDirectory = 2,
        [Description("MicrosoftTeams")]
        MicrosoftTeams = 3,
        [Description("SkypeForBusiness")]
        SkypeForBusiness = 4
    }
}
