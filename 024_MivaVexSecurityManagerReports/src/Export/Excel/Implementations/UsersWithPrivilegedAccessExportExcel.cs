/*
 * Flattens a two-level privileged-access tree (site-level nodes under a root, users under each)
 * into a list of user rows for the Excel export. Users under a site collection are copied into new
 * rows that take URL, site name, privacy and site type from their parent and are marked as sites;
 * users under any other entity type are added as they are.
 */
using AutoMapper;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.Reports.Export.Utils;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Reports.Export.Excel.Implementations
{
    public class UsersWithPrivilegedAccessExportExcel : ExportExcel
    {
        protected readonly IMapper _mapper;

        public UsersWithPrivilegedAccessExportExcel(ExportDataSet exportData, IMapper mapper, int maxRowCount) :
            base(exportData, maxRowCount)
        {
            _mapper = mapper;
        }

        protected override IEnumerable<object> getDataSource()
        {
            // When the export data is not a privileged-access view model, the sheet gets no rows.
            if (!(_exportData.Data is UserWithPrivilegedAccessViewModel root))
            {
                return new List<UserWithPrivilegedAccessViewModel>();
            }

            List<UserWithPrivilegedAccessViewModel> dataList = new List<UserWithPrivilegedAccessViewModel>();

            // Only the root's children and their direct children are read; deeper levels are not
            // visited.
            foreach (UserWithPrivilegedAccessViewModel siteLevel in root.Children)
            {
                if (siteLevel.EntityType != EntityTypeEnum.SiteCollection)
                {
                    foreach (UserWithPrivilegedAccessViewModel siteUser in siteLevel.Children)
                    {
                        dataList.Add(siteUser);
                    }
                }
                else
                {
                    foreach (UserWithPrivilegedAccessViewModel user in siteLevel.Children)
                    {
                        // The copy leaves the original user node untouched; properties not set
                        // here keep their default values.
                        dataList.Add(new UserWithPrivilegedAccessViewModel
                        {
                            Name = user.Name,
                            Email = user.Email,
                            IsExternalUser = user.IsExternalUser,
                            Role = user.Role,
                            Url = siteLevel.Url,
                            EntityType = EntityTypeEnum.Site,
                            SignInEnabled = user.SignInEnabled,
                            SiteName = siteLevel.Name,
                            Privacy = siteLevel.Privacy,
                            SiteType = siteLevel.SiteType
                        });
                    }
                }
            }

            return dataList;
        }
    }
}
