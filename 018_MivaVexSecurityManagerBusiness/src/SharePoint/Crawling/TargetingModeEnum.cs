/*
 * Values start at 1, so a default-initialized value of 0 names no member.
 */
namespace MivaVex.SecurityManager.Business.SharePoint.Crawling
{
    public enum TargetingModeEnum
    {
        TargetByDatabase = 1,
        LiveTargeting = 2
    }
}
