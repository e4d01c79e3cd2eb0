/*
 * Two state checks: any value other than exactly Alive counts as deleted or archived, while
 * IsDeleted needs the SoftDelete or HardDelete bit.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    public static class SiteStateEnumExtensions
    {
        public static bool IsDeletedOrArchived(this SiteStateEnum siteState)
        {
            return siteState != SiteStateEnum.Alive;
        }

        public static bool IsDeleted(this SiteStateEnum siteState)
        {
            return siteState.HasFlag(SiteStateEnum.SoftDelete) || siteState.HasFlag(SiteStateEnum.HardDelete);
        }
    }
}
