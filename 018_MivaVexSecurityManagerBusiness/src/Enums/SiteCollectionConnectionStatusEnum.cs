/*
 * A connection result with None as 0, ahead of Success (1) and Failed (2).
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    public enum SiteCollectionConnectionStatusEnum
    {
        None = 0,
        Success = 1,
        Failed = 2
    }
}
