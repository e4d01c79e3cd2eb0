/*
 * Privileged access scopes numbered 0–4, from farm admins down to the site collection root web.
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    public enum PrivilegedAccessTypeEnum
    {
        FarmAdmins = 0,

        WebApplicationFullControl = 1,
        WebApplicationFullRead = 2,

        SiteCollectionAdmins = 3,

        SiteCollectionRootWebFullControl = 4
    }
}
