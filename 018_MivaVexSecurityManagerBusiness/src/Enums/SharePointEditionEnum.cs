/*
 * SharePoint editions numbered 100–130 with Description labels, plus Unresolved at 1000 without a
 * label; the default value 0 matches no member.
 */
using System.ComponentModel;


namespace MivaVex.SecurityManager.Business.Enums
{
    public enum SharePointEditionEnum
    {
        [Description("Small Business")]
        SmallBusiness = 100,

        [Description("Midsize Business")]
        MidsizeBusiness = 110,

        [Description("Office Business")]
        OfficeBusiness = 115,

        [Description("Office Enterprise")]
        OfficeEnterprise = 120,

        [Description("Office Enterprise Advanced")]
        OfficeEnterpriseAdvanced = 130,

        Unresolved = 1000
    }
}
