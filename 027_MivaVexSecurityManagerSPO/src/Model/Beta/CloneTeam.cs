/*
 * Plain carrier, without JSON attributes, joining team and tenant Guids to a CloneTeamSettings
 * object.
 */
namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    using System;
    public class CloneTeam
    {
        public Guid TeamGuid { get; set; }

        public string TenantName { get; set; }

        public global::MivaVex.SecurityManager.SPO.Model.Beta.CloneTeamSettings TeamSettings { get; set; }

        public Guid TenantGuid { get; set; }


    }
}
