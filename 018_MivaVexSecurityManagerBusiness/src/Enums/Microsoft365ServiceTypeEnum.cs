/*
 * Microsoft 365 services numbered 0–5, each with a Description label. Only MicrosoftTeams and
 * SkypeForBusiness have labels that differ from their member names, which add spaces.
 */
using System.ComponentModel;

namespace MivaVex.SecurityManager.Business.Enums
{
    public enum Microsoft365ServiceTypeEnum
    {
        [Description("Exchange")]
        Exchange = 0,

        [Description("OneDrive")]
        OneDrive = 1,

        [Description("SharePoint")]
        SharePoint = 2,

        [Description("Microsoft Teams")]
        MicrosoftTeams = 3,

        [Description("Skype for Business")]
        SkypeForBusiness = 4,

        [Description("Yammer")]
        Yammer = 5
    }
}
