/*
 * Pairs a principal's ID with an integer administrator type.
 */
#nullable enable
namespace MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces
{
    public interface ISiteAdministratorsCrawlerEntry
    {
        int PrincipalSharePointID { get; }
        int AdminType { get; }
    }
}
