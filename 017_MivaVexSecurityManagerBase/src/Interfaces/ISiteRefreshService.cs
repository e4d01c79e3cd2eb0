/*
 * TriggerSiteRefresh is asynchronous while NotifySiteStateChanged returns void; both take the same
 * TriggerSiteRefreshDTO.
 */
using MivaVex.SecurityManager.Base.DTO;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Base.Interfaces
{
    public interface ISiteRefreshService
    {
        Task TriggerSiteRefresh(TriggerSiteRefreshDTO refreshInfo);

        void NotifySiteStateChanged(TriggerSiteRefreshDTO refreshInfo);
    }
}
