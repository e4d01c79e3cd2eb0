/*
 * Per-site payload built by SitesNotifier.mapData: it adds the SharePoint object id and site name
 * to the loading fields inherited from BaseLoadingStateInfo.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.LoadingStateService;

namespace MivaVex.SecurityManager.Application.SignalR.Notifiers
{
    [TypeScript]
    public class SiteSyncLoadingInfo : BaseLoadingStateInfo
    {
        [TypeScriptIsNullable]
        public int? SharePointObjectId { get; set; }

        [TypeScriptIsNullable]
        public string SiteName { get; set; }
    }
}
