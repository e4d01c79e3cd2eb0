/*
 * Extends the shared loading state with a group's identity, team flag, linked site id and sync
 * state.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.LoadingStateService
{
    [TypeScript]
    public class GroupLoadingStateInfo : BaseLoadingStateInfo
    {
        public Guid GroupGuid { get; set; }
        public string GroupName { get; set; }
        public bool IsTeam { get; set; }
        /// <summary>
        /// Filled from the group's ReferenceConnectedSiteId in GetGroupLoadingStates.
        /// </summary>
        public int ConnectedSiteDatabaseId { get; set; }
        
        [TypeScriptIsNullable]
        public DateTime? LastSuccessfulSyncExecutedOn { get; set; }
        public SiteStateEnum State { get; set; }
    }
}
