/*
 * Builds the tile version of the permissions summary. It reads the first SharePoint object ID from
 * the current filters and loads that object. A root web gets site-wide figures; any other object
 * gets figures for its subtree. The results become labelled tiles, each linking to a more detailed
 * report. The result is null when the object cannot be found, and lists get no Unique Permissions
 * tile.
 */
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Model.BaseModels;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Business.Filters;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Reports.PermissionsSummaryReports
{
    /// <summary>
    /// Using the new tile system
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.Reports_Summary, "Permissions Summary", "")]
    public class PermissionsSummaryReport : PermissionsSummaryBaseReport<List<ReportTileViewModel>, List<ReportTileViewModel>>
    {
        #region Public Constructors

        /// <summary>
        /// Constructs an instance of PermissionsSummaryReport
        /// </summary>
        /// <param name="tenantRepository"></param>
        /// <param name="sharePointObjectsRepository"></param>
        /// <param name="principalRepository"></param>
        /// <param name="reportRepository"></param>
        /// <param name="sitesRepository"></param>
        public PermissionsSummaryReport(ITenantRepository tenantRepository, ISharePointObjectsRepository sharePointObjectsRepository, IPrincipalRepository principalRepository, IReportRepository reportRepository, ISitesRepository sitesRepository) :
            base(tenantRepository, sharePointObjectsRepository, principalRepository, reportRepository, sitesRepository)
        {
            // Marks this report's output as tiles, so ReportSettings tells the base report how to
            // present the list.
            ReportSettings.ControlType = ReportControlTypeEnum.ReportTile;
        }

        #endregion Public Constructors

        #region Protected Methods

        protected async override Task<List<ReportTileViewModel>> loadDataInternal()
        {
            // Only the first selected ID is used; with no filter value, FirstOrDefault yields 0
            // and that ID is looked up.
            var sharePointObjectId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).FirstOrDefault();
            var sharePointObject = await _sharePointObjectsRepository.GetSharePointObjectByIdAsync(sharePointObjectId, _cancellationToken);
            if (sharePointObject == null)
            {
                // A missing object yields null rather than an empty tile list, so callers must
                // handle null.
                return null;
            }
            return await getPermissionsSummary(sharePointObject);
        }

        #endregion Protected Methods

        #region Private Methods

        private async Task<List<ReportTileViewModel>> getPermissionsSummary(SharePointObjectInfo sharePointObject)
        {
            PermissionsSummaryViewModel permissionsSummary = new PermissionsSummaryViewModel();
            // Root webs use the four concurrent site-level queries; folders, libraries and lists
            // use the structure walk, whose counts cover only their descendants.
            if (sharePointObject.IsRootWeb)
            {
                await calculateStatsForEntireSite(sharePointObject, permissionsSummary);
            }
            else
            {
                await calculateStatsForObjectWithChildren(sharePointObject, permissionsSummary);
            }

            var reportTiles = new List<ReportTileViewModel>
            {
                new ReportTileViewModel()
                {
                    // Tiles always appear in this order: Users, Anonymous Links, External Users.
                    // External Users shows "N/A" when its count is null and its string value
                    // otherwise, while the other tiles pass integers.
                    Label = "Users",
                    Value = permissionsSummary.Users,
                    LinkTo = ReportTypeEnum.Permissions_Users
                },
                new ReportTileViewModel()
                {
                    Label = "Anonymous Links",
                    Value = permissionsSummary.AnonymousLinks,
                    LinkTo = ReportTypeEnum.Reports_AnonymousAccessLinks
                },
                new ReportTileViewModel()
                {
                    Label = "External Users",
                    Value = permissionsSummary.ExternalUsers?.ToString() ?? "N/A",
                    LinkTo = ReportTypeEnum.Reports_ExternalUsers
                }
            };
            // Every object type except List, including root webs and folders, gets a fourth Unique
            // Permissions tile appended at the end.
            if (sharePointObject.SPObjectTypeID != (int)SecurityManager.Base.Enums.SPO.SharePointObjectTypeEnum.List)
            {
                reportTiles.Add(new ReportTileViewModel()
                {
                    Label = "Unique Permissions",
                    Value = permissionsSummary.ObjectsWithUniquePermissions,
                    LinkTo = ReportTypeEnum.Security_UniquePermissions
                });
            }

            return reportTiles;
        }

        #endregion Private Methods
    }
}
