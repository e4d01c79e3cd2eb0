using MivaVex.SecurityManager.Base.Model;

namespace MivaVex.SecurityManager.Business.PeoplePicker
{
    /// <summary>
    /// The object a people picker searches for: its tenant (TenantId) and, for the SharePoint
    /// picker, its site (SiteUrl, and SiteCollectionId, the site's database id).
    /// </summary>
    public class PeoplePickerTargetSettings : ClientObjectIdentity
    {
    }
}
