/*
 * Contract for site lifecycle actions, each reporting through an IProgressNotifier: keeping a site
 * until a given point, deleting, archiving, and restoring deleted or archived sites.
 */
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Lifecycle;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Business.Services.Models;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface ILifecycleManagementService
    {
        /// <summary>
        /// KeepSiteUntil returns no result, unlike the other four, which return a
        /// LifecycleManagementActionResult.
        /// </summary>
        Task KeepSiteUntil(KeepSiteUntilDTO keepSiteUntilDTO, IProgressNotifier progressNotifier);
        Task<LifecycleManagementActionResult> DeleteSite(BaseLifecycleActionDto deleteSiteDTO, IProgressNotifier progressNotifier);
        Task<LifecycleManagementActionResult> ArchiveSite(BaseLifecycleActionDto archiveSiteDTO, IProgressNotifier progressNotifier);
        Task<LifecycleManagementActionResult> RestoreDeletedSite(BaseLifecycleActionDto restoreSiteDTO, IProgressNotifier progressNotifier);
        Task<LifecycleManagementActionResult> RestoreArchivedSite(BaseLifecycleActionDto restoreArchivedSiteDto, IProgressNotifier progressNotifier);
    }
}
