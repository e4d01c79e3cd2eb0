/*
 * Bit tests on SiteTypeEnum values treated as flags, so one value can be true for more than one
 * check.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    public static class SiteTypeEnumExtensions
    {
        public static bool IsUnifiedGroup(this SiteTypeEnum siteType)
        {
            // True when the Group bit, the Team bit or both are set.
            return IsGroup(siteType) || IsTeam(siteType);
        }
        
        public static bool IsGroup(this SiteTypeEnum siteType)
        {
            return siteType.HasFlag(SiteTypeEnum.Group);
        }
        
        public static bool IsTeam(this SiteTypeEnum siteType)
        {
            return siteType.HasFlag(SiteTypeEnum.Team);
        }

        public static bool IsYammer(this SiteTypeEnum siteType)
        {
            return siteType.HasFlag(SiteTypeEnum.Yammer);
        }

        public static bool IsClassicOrOneDrive(this SiteTypeEnum siteType)
        {
            // True when the ClassicSite bit, the OneDrive bit or both are set.
            return IsClassicSite(siteType) || IsOneDrive(siteType);
        }

        public static bool IsOneDrive(this SiteTypeEnum siteType)
        {
            return siteType.HasFlag(SiteTypeEnum.OneDrive);
        }
        
        public static bool IsClassicSite(this SiteTypeEnum siteType)
        {
            return siteType.HasFlag(SiteTypeEnum.ClassicSite);
        }

        public static bool IsPrivateChannel(this SiteTypeEnum siteType)
        {
            return siteType.HasFlag(SiteTypeEnum.PrivateChannel);
        }

        public static SiteTypeEnum IgnoreYammer(this SiteTypeEnum siteType)
        {
            // Clears only the Yammer bit and keeps the rest, e.g. Team | Yammer becomes Team;
            // values without Yammer come back unchanged.
            return siteType & ~SiteTypeEnum.Yammer;
        }
    }
}
