/*
 * Broadcast by SitesNotifier.UpdateSiteStateData to apply one shared state to every site in
 * DatabaseIds.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Application.SignalR.Model
{
    [TypeScript]
    public class StateUpdateData
    {
        public List<int> DatabaseIds { get; set; }

        public SiteStateEnum State { get; set; }
    }
}
