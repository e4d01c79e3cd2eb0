/*
 * SharePoint object levels from WebApplication (0) down to ListItem (4).
 */
namespace MivaVex.SecurityManager.Business.Filters.Enums
{
    public enum SharePointObjectSelectionEnum
    {
        WebApplication = 0,
        SiteCollection = 1,
        Subsite = 2,
        List = 3,
        ListItem = 4
    }
}
