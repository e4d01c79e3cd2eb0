/*
 * Reports how the product is used to Countly through one process-wide instance. Start reads the
 * FeatureUsageEnabled option, initialises the Countly SDK and opens a session; TrackFeature,
 * RecordException and ForceUpdateProperties do nothing unless that session is open. Most report
 * and set methods only write string values into Countly's user custom properties. That dictionary
 * is static state shared by everyone, so every write here locks it, and ForceUpdateProperties is
 * what sends it. Methods that query the database or services run inside report, so a failure is
 * logged and the next report still runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CountlySDK;
using CountlySDK.CountlyCommon;
using CountlySDK.Entities;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceRequestsCount;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.GetResourceTemplatesCount;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DataRetention;
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.DTO.Settings.InactiveContent;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.Admin.Models;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.FeatureUsage.Helpers;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Business.Utilities.AutoMapper;
using MivaVex.SecurityManager.Repository;

namespace MivaVex.SecurityManager.Business.FeatureUsage
{
    /// <summary>
    /// The process-wide feature usage reporter: while started (and only while the admin's feature
    /// usage switch is on) it holds a Countly session, sends tracked features as events and keeps
    /// the reported state as the Countly user's custom properties, pushed by ForceUpdateProperties.
    /// </summary>
    public class AnalyticsMonitor : IAnalyticsMonitor
    {
        /// <summary>
        /// The singleton is built on first use. Its delegates read and turn off
        /// FeatureUsageEnabled, each time building a new GlobalOptionsService and blocking on the
        /// async result. The internal constructor accepts other delegates in place of these.
        /// </summary>
        private static readonly Lazy<AnalyticsMonitor> _monitor = new Lazy<AnalyticsMonitor>(() => new AnalyticsMonitor(
            () => globalOptionsService().GetOption_Bool(OptionIDEnum.FeatureUsageEnabled).GetAwaiter().GetResult(),
            () => globalOptionsService().UpdateOption(OptionIDEnum.FeatureUsageEnabled, false).GetAwaiter().GetResult()));

        /// <summary>
        /// This lock serialises Start and Stop only; TrackFeature, RecordException and
        /// ForceUpdateProperties read _started without it.
        /// </summary>
        private readonly object _lock = new object();
        private readonly Func<bool> _featureUsageEnabled;
        private readonly Action _disableFeatureUsage;
        /// <summary>
        /// It is true only while a Countly session opened by Start is running.
        /// </summary>
        private bool _started;

        internal AnalyticsMonitor(Func<bool> featureUsageEnabled, Action disableFeatureUsage)
        {
            _featureUsageEnabled = featureUsageEnabled;
            _disableFeatureUsage = disableFeatureUsage;
        }

        public static AnalyticsMonitor Monitor => _monitor.Value;

        /// <summary>
        /// True once the monitor has been started at least once, whether or not feature usage is
        /// switched on.
        /// </summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Starts the Countly session when the feature usage switch is on. A started monitor is
        /// left as it is unless forceStart, which ends its session and starts again, reading the
        /// switch anew.
        /// </summary>
        public void Start(bool forceStart = false)
        {
            lock (_lock)
            {
                if (_started && !forceStart)
                {
                    return;
                }
                // A forced restart ends the running session first, so Init and SessionBegin are
                // never called over a session this class still holds open.
                if (_started)
                {
                    Countly.Instance.SessionEnd().GetAwaiter().GetResult();
                    _started = false;
                }
                // This is set before the switch is checked, so IsInitialized is true even when the
                // switch is off and no session opens.
                IsInitialized = true;
                if (!_featureUsageEnabled())
                {
                    return;
                }
                // Init runs on every real start, including forced restarts. The server, app key
                // and device id come from CountlyConfiguration, and the version comes from the
                // running application.
                Countly.Instance.Init(new CountlyConfig
                {
                    serverUrl = CountlyConfiguration.ApiUrl,
                    appKey = CountlyConfiguration.EnterpriseAppKey,
                    appVersion = AppProperties.ApplicationVersion.ToString(),
                    developerProvidedDeviceID = CountlyConfiguration.DeviceId
                }).GetAwaiter().GetResult();
                Countly.Instance.SessionBegin().GetAwaiter().GetResult();
                _started = true;
            }
        }

        /// <summary>
        /// Properties are cleared before Start. The database-backed reports run after it, outside
        /// the lock, whether or not a session opened; they fill properties that a later
        /// ForceUpdateProperties sends.
        /// </summary>
        void IAnalyticsMonitor.Start(bool readAdditionalPropertiesFromDatabase, bool clearExistingUserCustomProperties)
        {
            if (clearExistingUserCustomProperties)
            {
                clearCustomProperties();
            }
            Start();
            if (readAdditionalPropertiesFromDatabase)
            {
                ReportTenantInfo();
                ReportPointRolesState();
            }
        }

        /// <summary>
        /// Ends the Countly session; clear also drops the user custom properties gathered so far.
        /// </summary>
        public void Stop(bool clear = false)
        {
            lock (_lock)
            {
                if (_started)
                {
                    Countly.Instance.SessionEnd().GetAwaiter().GetResult();
                    _started = false;
                }
            }
            // Clearing happens after the session has ended, outside _lock, under the dictionary's
            // own lock.
            if (clear)
            {
                clearCustomProperties();
            }
        }

        /// <summary>
        /// Turning the stored option off makes the next Start find the switch off and open no
        /// session. The custom properties are kept.
        /// </summary>
        void IAnalyticsMonitor.Stop(bool disableFeatureUsage)
        {
            Stop();
            if (disableFeatureUsage)
            {
                _disableFeatureUsage();
            }
        }

        public void TrackFeature(TrackedFeature trackedFeature)
        {
            if (!_started)
            {
                return;
            }
            // Each segmentation pair is copied into Countly's type. The event is recorded with a
            // count of 1 and the feature's Value.
            var segmentation = new Segmentation();
            foreach (var item in trackedFeature.SegmentationInfo)
            {
                segmentation.Add(item.Key, item.Value);
            }
            Countly.RecordEvent(trackedFeature.EventName, 1, trackedFeature.Value, segmentation).GetAwaiter().GetResult();
        }

        public void RecordException(string exception, string stackTrace)
        {
            if (!_started)
            {
                return;
            }
            Countly.RecordException(exception, stackTrace).GetAwaiter().GetResult();
        }

        public void RecordException(Exception e)
        {
            // The text is the full type name, then the message, e.g.
            // "System.InvalidOperationException: Sequence contains no elements", sent with the
            // stack trace.
            RecordException($"{e.GetType().FullName}: {e.Message}", e.StackTrace);
        }

        public void ReportTenantInfo()
        {
            report("tenant info", () =>
            {
                // Every tenant is read. The device id becomes the user name, and the first tenant
                // gives the organization and username. With no tenants, only Name is set,
                // "Tenants" is 0 and the domain list is empty.
                var tenants = new TenantRepository(AutoMapperConfig.ConfigureMapper()).GetAll().GetAwaiter().GetResult();
                var first = tenants.FirstOrDefault();
                CountlyBase.UserDetails.Name = CountlyConfiguration.DeviceId;
                if (first != null)
                {
                    CountlyBase.UserDetails.Organization = first.Title;
                    CountlyBase.UserDetails.Username = first.TenantId.ToString();
                }
                setProperty("Tenants", tenants.Count);
                setProperty("Tenant Domains", string.Join(", ", tenants.Select(t => t.DomainName)));
            });
        }

        public void ReportPointRolesState()
        {
            report("Point roles", () =>
            {
                // One read of the roles feeds all three counts.
                var roles = new SecurityRepository().GetPointRoles().GetAwaiter().GetResult();
                setProperty("Point Roles", roles.Count);
                setProperty("Point Roles Disabled", roles.Count(r => r.IsDisabled));
                setProperty("Point Site Level Roles", roles.Count(r => r.IsSiteLevel));
            });
        }

        public void ReportSettingsToUserCustomProperties(Dictionary<int, SettingsDto> settingsPerTenant, Dictionary<int, PermissionsReviewSettingsDTO> permissionsReviewSettings,
            InactiveContentSummaryCalculator inactiveContentSummary, int totalPermissionsReviewCount)
        {
            setProperty("Enabled Tenants", settingsPerTenant.Count);
            // A tenant whose permissions review settings are null counts as not enabled.
            setProperty("Permissions Review Enabled Tenants", permissionsReviewSettings.Values.Count(s => s != null && s.IsEnabled));
            setProperty("Permissions Reviews Open", totalPermissionsReviewCount);
            reportLifecycleStats("Lifecycle", inactiveContentSummary);
        }

        public void ReportRuntimeEnvironmentDataToUserCustomProperties(Dictionary<string, string> environmentSettings)
        {
            foreach (var setting in environmentSettings)
            {
                setProperty(setting.Key, setting.Value);
            }
        }

        public void ReportConfigurationWizardInstallationState(bool success)
        {
            setProperty("Configuration Wizard Installed", success);
        }

        public void ReportPermissionsReviewState(PermissionsReviewSettingsDTO settings, int tenantId)
        {
            // The key carries the tenant id, so tenant 7 writes "Permissions Review Enabled (7)"
            // and tenants do not overwrite each other.
            setProperty($"Permissions Review Enabled ({tenantId})", settings.IsEnabled);
        }

        public void SendCompletePermissionsReviewFeature(AdminPermissionsReviewCompletedTemplateData data)
        {
            // Each count is sent as the range GetRange gives for it, not as the raw number.
            TrackFeature(TrackedFeature.Create("Permissions Review Completed")
                .AddSegmentation("Incomplete", data.IncompleteCount.GetRange())
                .AddSegmentation("Orphaned", data.OrphanedCount.GetRange())
                .AddSegmentation("Site Owners", data.SiteOwnersCount.GetRange()));
        }

        public void ReportEmailSettingsState(EmailSettingsDto emailSettings)
        {
            setProperty("Email Mode", emailSettings.SelectedEmailMode);
        }

        public void ReportContentLifecycleSettingsState(InactiveContentSettingsDto settings, int tenantId)
        {
            setProperty($"Inactive Content Days ({tenantId})", settings.InactiveContentDays);
            setProperty($"Teams Protected Api Enabled ({tenantId})", settings.IsTeamsProtectedApiEnabled);
        }

        public void ReportWeeklyLifecycleManagementStats(InactiveContentSummaryCalculator summary)
        {
            reportLifecycleStats("Lifecycle Weekly", summary);
        }

        public void ReportAllTimeLifecycleManagementStats(InactiveContentSummaryCalculator inactiveContentSummary)
        {
            reportLifecycleStats("Lifecycle All Time", inactiveContentSummary);
        }

        /// <summary>
        /// Sends the user details with their custom properties, when a session is open.
        /// </summary>
        public void ForceUpdateProperties()
        {
            if (!_started)
            {
                return;
            }
            // Saving sends the user details together with every custom property set so far.
            CountlyBase.UserDetails.Save().GetAwaiter().GetResult();
        }

        public void SetLicenseOwnerData(string billingContactId, string deliveryContactId, string orderRefNumber)
        {
            // The owner data is kept in CountlyConfiguration as well as in the custom properties.
            CountlyConfiguration.BillingContactId = billingContactId;
            CountlyConfiguration.DeliveryContactId = deliveryContactId;
            CountlyConfiguration.OrderRef = orderRefNumber;
            setProperty("Billing Contact Id", billingContactId);
            setProperty("Delivery Contact Id", deliveryContactId);
            setProperty("Order Reference", orderRefNumber);
        }

        public void ReportAuditLogSettings(AlertableDataRetentionPolicy auditDataRetentionConfig)
        {
            setProperty("Audit Retention Active", auditDataRetentionConfig.IsActive);
            // The period count and interval are joined with a space; a count of 6 gives "6 "
            // followed by the interval's text.
            setProperty("Audit Retention", $"{auditDataRetentionConfig.PeriodCount} {auditDataRetentionConfig.Interval}");
        }

        public void ReportScheduledReportCustomProperties(IEnumerable<int> tenantIds, IScheduledReportsService scheduledReportsService)
        {
            // Subscription counts are summed over all tenants, with one blocking call per tenant.
            // If any call fails, the whole property is skipped and the failure is logged.
            report("scheduled reports", () =>
                setProperty("Scheduled Reports", tenantIds.Sum(id => scheduledReportsService.GetAllSubscriptionsForTenant(id).GetAwaiter().GetResult().Count)));
        }

        public void ReportAlertCustomProperties(IEnumerable<int> tenantIds, IAlertService alertService)
        {
            report("alerts", () =>
                setProperty("Alerts", tenantIds.Sum(id => alertService.GetAllAlertInstances(id).GetAwaiter().GetResult().Count())));
        }

        public void ReportPolicyEnforcementCustomProperties(IEnumerable<int> tenantIds, IPolicyEnforcementService policyEnforcementService)
        {
            report("policies", () =>
            {
                // Each tenant's policies are read twice: once in full, then only the enabled ones.
                setProperty("Policies", tenantIds.Sum(id => policyEnforcementService.GetAllPolicies(id).GetAwaiter().GetResult().Count()));
                setProperty("Policies Enabled", tenantIds.Sum(id => policyEnforcementService.GetAllPolicies(id, onlyEnabled: true).GetAwaiter().GetResult().Count()));
            });
        }

        public void ReportOnAnalyticsAndAdoptionModule(IEnumerable<Guid> enabledTenants)
        {
            setProperty("Analytics And Adoption Tenants", enabledTenants.Count());
        }

        public void ReportProvisioning(IEnumerable<int> tenantIds, IProvisioningModule provisioningModule)
        {
            report("provisioning", () =>
            {
                setProperty("Provisioning Templates", tenantIds.Sum(id => provisioningModule.ExecuteQuery(new GetResourceTemplatesCountQuery(id)).GetAwaiter().GetResult()));
                setProperty("Provisioning Requests", tenantIds.Sum(id => provisioningModule.ExecuteQuery(new GetResourceRequestsCountQuery(id)).GetAwaiter().GetResult()));
            });
        }

        public void ReportTeamsApp(IEnumerable<Guid> tenantGuids, ITenantService tenantService)
        {
            // The count is of tenants, not apps: each tenant is asked once whether the Teams app
            // is deployed.
            report("Teams app", () =>
                setProperty("Teams App Deployed Tenants", tenantGuids.Count(g => tenantService.GetIsTeamsAppDeployed(g).GetAwaiter().GetResult())));
        }

        /// <summary>
        /// Keys take the prefix, e.g. "Lifecycle Weekly Reviews Open", plus one key per kind of
        /// completed action.
        /// </summary>
        private void reportLifecycleStats(string prefix, InactiveContentSummaryCalculator summary)
        {
            setProperty($"{prefix} Reviews", summary.TotalCount);
            setProperty($"{prefix} Reviews Open", summary.OpenCount);
            setProperty($"{prefix} Reviews Completed", summary.CompletedCount);
            foreach (var action in summary.CompletedActions)
            {
                setProperty($"{prefix} {action.Key}", action.Value);
            }
        }

        /// <summary>
        /// A report that fails is logged, so the reports after it still run.
        /// </summary>
        private static void report(string what, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                LogManager.WriteException(e, $"Error while reporting {what} to Countly");
            }
        }

        private static void setProperty(string key, object value)
        {
            // Locking the dictionary itself keeps concurrent setters and clearCustomProperties
            // from interleaving; every writer in this class locks the same object.
            lock (CountlyBase.UserDetails.Custom)
            {
                // Values are stored as their ToString text, so true becomes "True"; a null value
                // stays null.
                CountlyBase.UserDetails.Custom[key] = value?.ToString();
            }
        }

        private static void clearCustomProperties()
        {
            lock (CountlyBase.UserDetails.Custom)
            {
                CountlyBase.UserDetails.Custom.Clear();
            }
        }

        private static GlobalOptionsService globalOptionsService()
        {
            // Each call builds a new repository, mapper configuration and date provider.
            return new GlobalOptionsService(new GlobalOptionsRepository(AutoMapperConfig.ConfigureMapper()), new DefaultDateTimeProvider());
        }
    }
}
