/*
 * Describes a site with its name, type, URL and external sharing setting, the name of the applied
 * policy and an optional group ID.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class SiteWithPolicy
    {
        public int DatabaseId { get; set; }

        public string Name { get; set; }

        public SiteTypeEnum SiteType { get; set; }

        public string Url { get; set; }

        public ExternalSharingCapabilityEnum SharingCapability { get; set; }

        public string PolicyApplied { get; set; }

        public int? GroupId { get; set; }
    }
}
