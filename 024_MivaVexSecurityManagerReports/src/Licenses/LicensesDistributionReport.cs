/*
 * Totals license counts and costs per group and license for one tenant, splitting each total into
 * active and inactive users. The group is either the department or the usage location, depending
 * on the group-by filter. loadDataInternal fetches license assignment rows, restricts them to the
 * caller's subordinates unless the caller has global read access, and loads the first installation
 * date and the inactivity day count. mapLicensesDataToGridViewModel then folds every row into one
 * aggregate per (group, license) pair. generateReportColumnDefinitions reads the same filter, so
 * the column set matches the row subtype that was built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.Constants.SecurityConstants;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Licenses;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Licenses;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Licenses
{
    [ReportDescriptor(ReportTypeEnum.LicensesDistribution, "Licenses Distribution", "$Resources:Business,Reports.ReportDescription.LicensesDistribution", new[] { ReportTagEnum.MICROSOFT_365 })]
    [ReportSecurity(PointRBSBasePermissionsEnum.Licenses, PointRBSBasePermissionsOperationEnum.Export)]
    public class LicensesDistributionReport : ReportBase<LicensesDistributionBaseGridViewModel, IEnumerable<LicensesDistributionBaseGridViewModel>>
    {
        private readonly ILicensesRepository _licensesRepository;
        private readonly ISettingsService _settingsService;
        private readonly IMapper _mapper;
        public LicensesDistributionReport(ITenantRepository tenantRepository, ILicensesRepository licensesRepository, ISettingsService settingsService, IMapper mapper) : base(tenantRepository)
        {
            _licensesRepository = licensesRepository;
            _settingsService = settingsService;
            _mapper = mapper;
            ReportSettings.ControlType = ReportControlTypeEnum.Dataset;
            // Both loadDataInternal and generateReportColumnDefinitions read this filter's value.
            registerFilter(BuiltinFilters.LicensesGroupByFilter);
        }

        protected override async Task<IEnumerable<LicensesDistributionBaseGridViewModel>> loadDataInternal()
        {
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // With no value, this is default(LicensesGroupByFilterEnum); unless that value is
            // Department or Location, the mapping throws ArgumentOutOfRangeException.
            var groupByFilter = _currentFilters.GetFilterValue<LicensesGroupByFilterEnum>(BuiltinFilters.LicensesGroupByFilter).FirstOrDefault();
            IEnumerable<LicensesCostEntry> licensesData = await _licensesRepository.GetLicensesDistribution(tenantId, _cancellationToken);

            var subordinates = _securityContext.GetSubordinates(tenantId);

            if (!subordinates.HasGlobalReadAccess)
            {
                var subordinateIds = subordinates.DatabaseIdsWithPermissions.ToHashSet();
                // Deferred Where, evaluated when the aggregation loop enumerates.
                licensesData = licensesData.Where(x => subordinateIds.Contains(x.PrincipalId));
            }
            var firstInstallationDate = (await _tenantRepository.GetTenantByDatabaseId(tenantId)).FirstInstallationDate;
            int licenseInactivityDays = (await (_settingsService.GetLicensesReportsSettings(tenantId))).DaysToConsiderInactive;
            // A null installation date becomes DateTime.MinValue, so the install-date check in the
            // mapping never marks anyone inactive.
            return mapLicensesDataToGridViewModel(licensesData, groupByFilter, firstInstallationDate.GetValueOrDefault(), licenseInactivityDays);
        }

        private IEnumerable<LicensesDistributionBaseGridViewModel> mapLicensesDataToGridViewModel(IEnumerable<LicensesCostEntry> licensesData, LicensesGroupByFilterEnum groupByFilter, DateTime firstInstallationDate, int inactivityDays)
        {
            var data = new List<LicensesDistributionBaseGridViewModel>();
            // The key combines group name and license title, so one license used in two
            // departments yields two rows, each accumulating separately.
            var dataGroupedByType = new Dictionary<(string, string), LicensesDistributionBaseGridViewModel>();
            // Cutoff for stale logins; for example, with 30 inactivity days any LastLoggedIn
            // earlier than 30 days before now marks the user inactive.
            DateTime daysToConsiderInactiveFromNow = DateTime.UtcNow.AddDays(-inactivityDays);
            foreach (var lic in licensesData) {
                var key = getGroupByKey(lic, groupByFilter);
                // The first entry seen for a pair creates a zero-cost row of the subtype matching
                // the group-by choice; later entries reuse it.
                if (!dataGroupedByType.ContainsKey((key, lic.License)))
                {
                    switch (groupByFilter)
                    {
                        case LicensesGroupByFilterEnum.Department:
                            dataGroupedByType.Add((key, lic.License), new DepartmentLicensesDistributionBaseGridViewModel()
                            {
                                Name = key,
                                License = lic.License,
                                LicensesCost = 0.0,
                                InactiveLicensesCost = 0.0,
                            });
                            break;
                        case LicensesGroupByFilterEnum.Location:
                            dataGroupedByType.Add((key, lic.License), new UsageLocationLicensesDistributionGridViewModel()
                            {
                                Name = key,
                                License = lic.License,
                                LicensesCost = 0.0,
                                InactiveLicensesCost = 0.0,
                            });
                            break;
                        default: throw new ArgumentOutOfRangeException(nameof(groupByFilter), groupByFilter, null);
                    }
                }
                var record = dataGroupedByType[(key, lic.License)];
                // Each entry overwrites SkuID, so the row keeps the SkuID of the last entry folded
                // into it.
                record.SkuID = lic.SkuID;
                bool isUserActive = true;
                // A disabled account (AccountEnabled false) or a deleted one (IsDeleted true) is
                // inactive; null values count as enabled and not deleted.
                if ((lic.AccountEnabled != false && lic.IsDeleted != true) == false)
                {
                    isUserActive = false;
                }
                else if (lic.LastLoggedIn is not null)
                {
                    // A last login dated before the first installation counts as inactive.
                    if (lic.LastLoggedIn < firstInstallationDate)
                    {
                        isUserActive = false;
                    }
                    if (lic.LastLoggedIn < daysToConsiderInactiveFromNow)
                    {
                        isUserActive = false;
                    }
                }
                // Each entry adds to exactly one side. Example: three entries for one department
                // and license at price 10, one of them inactive, give LicensesCost 20,
                // AssignedLicenses 2, InactiveLicenses 1 and InactiveLicensesCost 10.
                record.LicensesCost += (isUserActive ? MicrosoftLicenseUtilities.GetPricePerUser(lic.LicensePrice, lic.CustomLicensePrice) : 0.0);
                record.AssignedLicenses += (isUserActive ? 1 : 0);
                record.InactiveLicenses += (isUserActive ? 0 : 1);
                record.InactiveLicensesCost += (isUserActive ? 0.0 : MicrosoftLicenseUtilities.GetPricePerUser(lic.LicensePrice, lic.CustomLicensePrice));
            }
            // Row order follows Dictionary enumeration, which the Dictionary type does not
            // guarantee.
            data.AddRange(dataGroupedByType.Values);
            return data;
        }

        // Null and empty values both map to "N/A", so users lacking a department or location share
        // one group.
        private string getGroupByKey(LicensesCostEntry lic, LicensesGroupByFilterEnum groupByFilter)
        {
            switch (groupByFilter)
            {
                case LicensesGroupByFilterEnum.Department:
                    return getValueOrNullText(lic.Department);
                case LicensesGroupByFilterEnum.Location:
                    return getValueOrNullText(lic.UsageLocation);
                default: throw new ArgumentOutOfRangeException(nameof(groupByFilter), groupByFilter, null);
            }
        }

        private string getValueOrNullText(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "N/A";
            }
            return value;
        }

        // Builds columns from the concrete row subtype chosen by the group-by filter; any other
        // value falls back to the dataType passed in.
        protected override List<MivaVex.SecurityManager.Base.Reports.ColumnDefinition> generateReportColumnDefinitions(Type dataType = null) {
            var groupByFilter = _currentFilters.GetFilterValue<LicensesGroupByFilterEnum>(BuiltinFilters.LicensesGroupByFilter).FirstOrDefault();
            switch (groupByFilter) {
                case LicensesGroupByFilterEnum.Department:
                    return base.generateReportColumnDefinitions(typeof(DepartmentLicensesDistributionBaseGridViewModel));
                case LicensesGroupByFilterEnum.Location:
                    return base.generateReportColumnDefinitions(typeof(UsageLocationLicensesDistributionGridViewModel));
                default: return base.generateReportColumnDefinitions(dataType);
            }
        }
    }
}
