/*
 * Builds single-row drill-down "general info" grids for one SharePoint list, list item or web. The
 * shared base reads the object ID from the SharePoint objects filter and loads that object. It
 * then hands the object to each subclass's synchronous getSharePointObjectInfo, which checks the
 * caller's permissions for the object's connected site before filling the row.
 * populateBaseSharePointObjectInfo copies the common fields and, for non-root webs, resolves a
 * drill path to an ancestor with its own role assignments. ListItemGeneralInfo also records on the
 * instance whether the last object it loaded was a folder.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.SharePointObjectGeneralInfoReports
{
    [ReportDescriptor(ReportTypeEnum.ListGeneralInfo, "SharePoint List General Info", "$rr:List Details Info")]
    public class ListGeneralInfo : SharePointObjectGeneralInfoBase<ListGeneralInfoViewModel>
    {
        /// <summary>
        /// Used only to fetch the connected site's info, whose State ends up on the row.
        /// </summary>
        private readonly ISitesRepository _sitesRepository;

        public ListGeneralInfo(
            ITenantRepository tenantRepository,
            ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IPrincipalRepository principalRepository)
            : base(tenantRepository, sharePointObjectsRepository, principalRepository)
        {
            _sitesRepository = sitesRepository;
        }

        protected override ListGeneralInfoViewModel getSharePointObjectInfo(SharePointObjectInfo sharePointObject)
        {
            var viewModel = new ListGeneralInfoViewModel();
            // Takes the first tenant in the tenants filter; an empty filter gives 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // The caller's site permissions for the tenant are intersected with a one-element list
            // holding the object's connected site, so the site lookup is asked only about that
            // site.
            var mySitePermissions = _securityContext.GetSitePermissions(tenantId).IntersectWith(new List<int> { sharePointObject.ConnectedSiteID });
            // The abstract method is synchronous, so the async repository call is blocked on here;
            // FirstOrDefault yields null when nothing comes back.
            var site = _sitesRepository.GetAllSiteInfosAsync(tenantId, mySitePermissions, _cancellationToken).GetAwaiter().GetResult().FirstOrDefault();
            // Outside those permissions the model is returned empty, as site details do.
            if (site == null)
                return viewModel;
            populateBaseSharePointObjectInfo(viewModel, sharePointObject);
            // A null list template ID is cast from 0, so the template type falls back to the
            // enum's zero value.
            viewModel.TemplateType = (BaseTemplateTypeEnum)(sharePointObject.ListTemplateTypeID ?? 0);
            viewModel.State = site.State;
            return viewModel;
        }
    }

    [ReportDescriptor(ReportTypeEnum.ListItemGeneralInfo, "SharePoint List Item General Info", "$rr:List Item Details Info")]
    public class ListItemGeneralInfo : SharePointObjectGeneralInfoBase<ListItemGeneralInfoViewModel>
    {
        private readonly ISitesRepository _sitesRepository;
        /// <summary>
        /// Set on every call to getSharePointObjectInfo, so it reflects only the object most
        /// recently loaded by this instance.
        /// </summary>
        private bool _isFolder = false;

        public ListItemGeneralInfo(
            ITenantRepository tenantRepository,
            ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IPrincipalRepository principalRepository)
            : base(tenantRepository, sharePointObjectsRepository, principalRepository)
        {
            _sitesRepository = sitesRepository;
        }

        protected override ListItemGeneralInfoViewModel getSharePointObjectInfo(SharePointObjectInfo sharePointObject)
        {
            _isFolder = sharePointObject.SPObjectTypeID == (int)SecurityManager.Base.Enums.SPO.SharePointObjectTypeEnum.Folder;
            // Folders get the folder-specific view model, but both branches are returned as
            // ListItemGeneralInfoViewModel, so the report's row type stays the same.
            var viewModel = _isFolder ? new FolderListItemGeneralInfoViewModel() : new ListItemGeneralInfoViewModel();
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var mySitePermissions = _securityContext.GetSitePermissions(tenantId).IntersectWith(new List<int> { sharePointObject.ConnectedSiteID });
            var site = _sitesRepository.GetAllSiteInfosAsync(tenantId, mySitePermissions, _cancellationToken).GetAwaiter().GetResult().FirstOrDefault();
            // Same permission gate as the list report: with no visible site, no fields are filled.
            if (site == null)
                return viewModel;
            populateBaseSharePointObjectInfo(viewModel, sharePointObject);
            viewModel.State = site.State;
            return viewModel;
        }
    }

    [ReportDescriptor(ReportTypeEnum.WebGeneralInfo, "SharePoint Web General Info", "$rr:Web Details Info")]
    public class WebGeneralInfo : SharePointObjectGeneralInfoBase<WebGeneralInfoViewModel>
    {
        private readonly ISitesRepository _sitesRepository;

        public WebGeneralInfo(
            ITenantRepository tenantRepository,
            ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IPrincipalRepository principalRepository)
            : base(tenantRepository, sharePointObjectsRepository, principalRepository)
        {
            _sitesRepository = sitesRepository;
        }

        protected override WebGeneralInfoViewModel getSharePointObjectInfo(SharePointObjectInfo sharePointObject)
        {
            var viewModel = new WebGeneralInfoViewModel();         
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var mySitePermissions = _securityContext.GetSitePermissions(tenantId).IntersectWith(new List<int> { sharePointObject.ConnectedSiteID });
            var site = _sitesRepository.GetAllSiteInfosAsync(tenantId, mySitePermissions, _cancellationToken).GetAwaiter().GetResult().FirstOrDefault();
            if (site == null)
                return viewModel;
            populateBaseSharePointObjectInfo(viewModel, sharePointObject);
            // Webs carry only the base fields plus the site's state; no template type is set here.
            viewModel.State = site.State;
            return viewModel;
        }
    }

    /// <summary>
    /// Ties the report pipeline's loadDataInternal to a per-type builder and supplies the shared
    /// field mapping; TViewModel must be a grid row with a parameterless constructor.
    /// </summary>
    public abstract class SharePointObjectGeneralInfoBase<TViewModel> : ReportBase<TViewModel, IEnumerable<TViewModel>> where TViewModel : GridRowData, new()
    {
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        protected readonly IPrincipalRepository _principalRepository;

        protected SharePointObjectGeneralInfoBase(
            ITenantRepository tenantRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IPrincipalRepository principalRepository)
            : base(tenantRepository)
        {
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _principalRepository = principalRepository;
            // Set here, before any subclass constructor body runs, so every subclass renders as a
            // drill-down report.
            ReportSettings.ControlType = ReportControlTypeEnum.DrillDownReport;
        }

        protected abstract TViewModel getSharePointObjectInfo(SharePointObjectInfo sharePointObject);

        protected override async Task<IEnumerable<TViewModel>> loadDataInternal()
        {
            // Only the first selected SharePoint object is used; an empty filter gives ID 0, which
            // is still passed to the repository.
            var sharePointObjectDatabaseId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).FirstOrDefault();
            var sharePointObject = await _sharePointObjectsRepository.GetSharePointObjectByIdAsync(sharePointObjectDatabaseId, _cancellationToken);

            // A missing object yields an empty grid, so subclasses never receive null.
            if (sharePointObject == null)
            {
                return new List<TViewModel>();
            }

            var generalInfo = getSharePointObjectInfo(sharePointObject);
            // When the object exists the report has exactly one row.
            return new List<TViewModel>() { generalInfo };
        }

        /// <summary>
        /// Fills the fields shared by all three view models; subclasses call it only after their
        /// site lookup returns a site.
        /// </summary>
        protected void populateBaseSharePointObjectInfo(BaseSharePointObjectGeneralInfoViewModel baseInfo, SharePointObjectInfo sharePointObject)
        {
            baseInfo.DatabaseId = sharePointObject.ID;
            baseInfo.Name = sharePointObject.Name;
            baseInfo.EntityType = EntityTypeEnum.SPObject;
            baseInfo.Url = sharePointObject.Url;
            baseInfo.CreatedOn = sharePointObject.CreatedOn;
            baseInfo.IsRootWeb = sharePointObject.IsRootWeb;
            baseInfo.HasUniqueRoleAssignments = sharePointObject.HasUniqueRoleAssignments;
            baseInfo.LastModified = sharePointObject.LastUpdated;

            if (!sharePointObject.IsRootWeb)
            {
                // The path from the site collection has its first element skipped, and the first
                // remaining element with unique role assignments is taken; for example, in a
                // four-entry path where only the third and fourth have unique assignments, the
                // third is chosen. The call is blocked on with Result.
                var objectWithUniquePermissions = _sharePointObjectsRepository.GetPathFromSiteCollection(sharePointObject.ID, _cancellationToken).Result.Where((item, index) => index > 0).First(obj => obj.HasUniqueRoleAssignments);
                // The chosen object's database ID is turned into the site drill path used as the
                // link to that parent.
                baseInfo.UrlToParentWithUniqueRoleAssignments = _sharePointObjectsRepository.GetSiteDrillPathFromSpObjectDatabaseIdAsync(objectWithUniquePermissions.ID, _cancellationToken).Result;
            }

            if (sharePointObject.CreatedBy.HasValue)
            {
                var user = _principalRepository.GetAllPrincipals(sharePointObject.TenantID, new List<int> { sharePointObject.CreatedBy.Value }, _cancellationToken).GetAwaiter()
                .GetResult().FirstOrDefault();
            }
        }
    }
}
