/*
 * Builds a tree-list report of scheduled report subscriptions for one tenant. Loading takes the
 * tenant from the filters and reads every subscription when the user has global write access,
 * otherwise only the user's own. It then fetches all recipient principals in one batch and maps
 * everything into a tree. The tree runs from a root, to subscription nodes sorted by name, to one
 * child per scheduled report. The state overrides add a check on L.E before loading and report a
 * permission failure after loading as the tenant being unavailable.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums.Reports;
using System.Linq;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Activation;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ScheduledReports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.Standard.Scheduling;
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Reports.ReportFactory;


namespace MivaVex.SecurityManager.Reports.ScheduledReports
{
    [ReportDescriptor(ReportTypeEnum.ScheduledReports, "Scheduled Reports")]
    public class ScheduledReportsOverviewReport : ReportBase<ScheduledReportsTreeViewModel, FlatTreeListData>
    {
        private readonly ISubscriptionsRepository _subscriptionsRepository;
        private readonly IReportFactory _reportFactory;
        private readonly IPrincipalRepository _principalRepository;

        public ScheduledReportsOverviewReport(
            ITenantRepository tenantRepository,
            ISubscriptionsRepository subscriptionsRepository,
            IReportFactory reportFactory,
            IPrincipalRepository principalRepository) : base(tenantRepository)
        {
            _subscriptionsRepository = subscriptionsRepository;
            _reportFactory = reportFactory;
            _principalRepository = principalRepository;
            // Set in the constructor so the report is always rendered as a tree list.
            ReportSettings.ControlType = ReportControlTypeEnum.TreeList;
        }

        protected override async Task<FlatTreeListData> loadDataInternal()
        {
            // Only the first tenant value is used. With no value, FirstOrDefault gives 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var user = _securityContext.GetUser(tenantId);

            List<SubscriptionInfo> reportSubscriptions;
            // The permission check picks between every subscription of the tenant and only those
            // owned by the current user.
            if (_securityContext.GetBasePermissions(tenantId).HasGlobalWriteAccess)
            {
                reportSubscriptions = await _subscriptionsRepository.GetAllSubscriptionsForTenant(tenantId);
            }
            else
            {
                reportSubscriptions = await _subscriptionsRepository.GetSubscriptionsByOwnerId(tenantId, user.Id);
            }

            // EmailReceiversList holds semicolon-separated principal IDs, so lists "3;7;3" and "7"
            // give {3, 7}. int.Parse throws on any non-numeric piece, including an empty one left
            // by a trailing ';'.
            var emailReceiverIds = reportSubscriptions.Where(x => x.EmailReceiversList != null).SelectMany(x => x.EmailReceiversList.Split(';').Select(int.Parse)).Distinct().ToList();
            Dictionary<int, PrincipalInfo> principalMap;

            // The repository call is skipped when no subscription has recipients.
            if (emailReceiverIds.Any())
            {
                var allPrincipals = await _principalRepository.GetAllPrincipals(tenantId, emailReceiverIds.ToList(), _cancellationToken);
                // ToDictionary throws if the repository returns the same PrincipalID twice.
                principalMap = allPrincipals.ToDictionary(x => x.PrincipalID);
            }
            else
            {
                principalMap = new Dictionary<int, PrincipalInfo>();
            }

            return mapRepositoryDataToViewModel(reportSubscriptions, user.Id, principalMap);
        }

        protected ScheduledReportsTreeViewModel mapRepositoryDataToViewModel(
                                                                    IEnumerable<SubscriptionInfo> reportSubscriptions,
                                                                    int currentUserId,
                                                                    Dictionary<int, PrincipalInfo> principalMap)
        {
            ScheduledReportsTreeViewModel root = new ScheduledReportsTreeViewModel();
            List<ScheduledReportsTreeViewModel> allSubscriptions = new List<ScheduledReportsTreeViewModel>();

            foreach (var subscription in reportSubscriptions)
            {
                string emailReceivers = null;

                if (subscription.EmailReceiversList != null)
                {
                    // Each ID is looked up in the map built above. An ID missing from it throws
                    // KeyNotFoundException, and the found emails are joined with "; ".
                    emailReceivers = string.Join("; ", subscription.EmailReceiversList.Split(';').Select(int.Parse).Select(x => principalMap[x].Email));
                }

                var subscriptionTreeItem = new ScheduledReportsTreeViewModel
                {
                    Name = subscription.Name,
                    LastRunOn = subscription.LastRunOn,
                    LastRunFailReason = subscription.LastRunFailReason,
                    Recipients = emailReceivers,
                    LibraryURL = subscription.SharePointUploadUrl,
                    DeliveryMethod = getReportDeliveryMethodString(subscription.SendToEmail, subscription.SendToSharePoint),
                    LastRunFailed = subscription.LastRunFailed,
                    IsSubscription = true,
                    IsSubscriptionPaused = !subscription.IsEnabled,
                    SubscriptionId = subscription.ID,
                    CreatedByUserId = subscription.SubscriptionOwnerPrincipalID,
                    CreatedByUserDisplayName = subscription.SubscriptionOwnerDisplayName,
                    PrincipalType = PrincipalTypeEnum.User,
                    IsExternalUser = subscription.IsSubscriptionOwnerExternalUser,
                    SignInEnabled = subscription.IsSubscriptionOwnerSignInEnabled,
                    IsDeleted = subscription.IsSubscriptionOwnerDeleted,
                    NodeTypeEnum = SubscriptionsReportNodeTypeEnum.Subscription,
                    Recurrence = getSubscriptionRecurrence(subscription.IsEnabled, subscription.Schedule),
                    IsCurrentUserOwner = currentUserId == subscription.SubscriptionOwnerPrincipalID
                };

                // Each scheduled report becomes a child node. Its ReportName comes from the
                // factory's registration for the report type, and its node type comes from the
                // export format.
                foreach (var report in subscription.ScheduledReports)
                {
                    var registeredReport = _reportFactory.GetRegisteredReportInfo((ReportTypeEnum)report.ReportTypeEnumId);

                    subscriptionTreeItem.Children.Add(
                        new ScheduledReportsTreeViewModel
                        {
                            ReportName = registeredReport.ReportName,
                            Name = report.ReportName,
                            NodeTypeEnum = getReportNodeType((ExportFormatTypeEnum)report.ReportFormat),
                            ReportId = report.DatabaseId,
                            AppPath = report.ReportUrl,
                            IsCurrentUserOwner = currentUserId == subscription.SubscriptionOwnerPrincipalID
                        }
                    );
                }

                allSubscriptions.Add(subscriptionTreeItem);
            }

            // Only the subscription level is sorted. Children keep the order of ScheduledReports.
            root.Children.AddRange(allSubscriptions.OrderBy(t => t.Name));

            return root;
        }

        protected override ReportStateEnum setReportStateBeforeLoad()
        {
            // Only when L.E differs from LEE.NA does the base logic decide the state. Otherwise
            // the report is LicenseUnauthorized and the base check is not run.
            if (L.E != LEE.NA)
            {
                return base.setReportStateBeforeLoad();
            }

            return ReportStateEnum.LicenseUnauthorized;
        }

        protected override ReportStateEnum setReportStateAfterLoad()
        {
            var currentState = base.setReportStateAfterLoad();

            // NotEnoughPermissions from the base is shown as TenantNotAvailable. Every other state
            // passes through unchanged.
            if (currentState == ReportStateEnum.NotEnoughPermissions)
            {
                return ReportStateEnum.TenantNotAvailable;
            }

            return currentState;
        }

        private string getReportDeliveryMethodString(
                                                    bool sendToEmail,
                                                    bool sendToSharePoint)
        {
            var result = new List<string>();

            if (sendToEmail)
            {
                result.Add("E-mail");
            }

            if (sendToSharePoint)
            {
                result.Add("SP Document Library");
            }

            // With both flags set the result is "E-mail, SP Document Library". With neither it is
            // an empty string.
            return string.Join(", ", result);
        }


        private SubscriptionsReportNodeTypeEnum getReportNodeType(ExportFormatTypeEnum exportFormat)
        {
            switch (exportFormat)
            {
                case ExportFormatTypeEnum.Xml:
                    return SubscriptionsReportNodeTypeEnum.Excel;
                case ExportFormatTypeEnum.Pdf:
                    return SubscriptionsReportNodeTypeEnum.Pdf;
                // Any value other than exactly Xml or Pdf throws, including a combined Xml | Pdf
                // value.
                default:
                    throw new Exception($"Undefined ExportFormatTypeEnum in subscription: {exportFormat}");
            }
        }

        private string getSubscriptionRecurrence(
                                                bool isEnabled,
                                                Schedule schedule)
        {
            // A paused subscription shows "Paused" whatever its schedule type.
            if (!isEnabled)
            {
                return "Paused";
            }

            // The exact runtime type is compared, so a subclass of these schedule types reaches
            // the throwing branch.
            var scheduleType = schedule.GetType();

            if (scheduleType == typeof(DailySchedule))
            {
                return $"Daily";
            }
            else if (scheduleType == typeof(WeeklySchedule))
            {
                // The text shows the DaysOfWeek value in its string form.
                return $"Weekly ({((WeeklySchedule)schedule).DaysOfWeek})";
            }
            else if (scheduleType == typeof(MonthlySchedule))
            {
                // The day shown is taken from the next run after the current UTC time and
                // formatted by GetOrdinalStringFromNumber.
                var dayOfMonth = schedule.NextRunTime(DateTime.UtcNow).Day;
                return $"Monthly (on {dayOfMonth.GetOrdinalStringFromNumber()})";
            }
            else
            {
                throw new Exception("$Error while trying to get Scheduled report recurrence");
            }
        }
    }
}
