using System;
using System.Collections.Generic;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.SecurityManager.Base.DataRetention;
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.DTO.Settings.InactiveContent;
using MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.Admin.Models;
using MivaVex.SecurityManager.Business.FeatureUsage.Helpers;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.FeatureUsage
{
    /// <summary>
    /// Feature-usage telemetry contract. Start and Stop bracket reporting, and the Report* calls
    /// push state into user custom properties.
    /// </summary>
    public interface IAnalyticsMonitor
    {
        /// <summary>
        /// Starts feature usage reporting.
        /// </summary>
        /// <param name="readAdditionalPropertiesFromDatabase">Reading additional properties from the database and adding them to feature usage.</param>
        /// <param name="clearExistingUserCustomProperties">Clears the existing user custom properties.</param>
        void Start(bool readAdditionalPropertiesFromDatabase = true, bool clearExistingUserCustomProperties = false);

        /// <summary>
        /// Stops feature usage reporting.
        /// </summary>
        /// <param name="disableFeatureUsage">If set to <c>true</c> [disable feature usage].</param>
        void Stop(bool disableFeatureUsage = false);

        /// <summary>
        /// Records one use of a tracked feature.
        /// </summary>
        void TrackFeature(TrackedFeature trackedFeature);

        /// <summary>
        /// Takes an exception that is already text, for cases where no Exception object is
        /// available.
        /// </summary>
        void RecordException(string exception, string stackTrace);

        /// <summary>
        /// Takes the Exception object itself.
        /// </summary>
        void RecordException(Exception e);

        /// <summary>
        /// Reports tenant information to feature usage.
        /// </summary>
        void ReportTenantInfo();

        /// <summary>
        /// Reports the current state of the Point roles.
        /// </summary>
        void ReportPointRolesState();

        /// <summary>
        /// Reports settings to user custom properties.
        /// </summary>
        /// <param name="settingsPerTenant">Enabled tenants and their settings.</param>
        /// <param name="permissionsReviewSettings">Permissions Review Settings.</param>
        /// <param name="inactiveContentSummary">The inactive content summary.</param>
        /// <param name="totalPermissionsReviewCount">The total permissions review count.</param>
        void ReportSettingsToUserCustomProperties(Dictionary<int, SettingsDto> settingsPerTenant, Dictionary<int, PermissionsReviewSettingsDTO> permissionsReviewSettings,
            InactiveContentSummaryCalculator inactiveContentSummary, int totalPermissionsReviewCount);

        /// <summary>
        /// Reports runtime environment data to user custom properties.
        /// </summary>
        /// <param name="environmentSettings">The environment settings.</param>
        void ReportRuntimeEnvironmentDataToUserCustomProperties(Dictionary<string, string> environmentSettings);

        /// <summary>
        /// Records whether the configuration wizard installation finished successfully.
        /// </summary>
        void ReportConfigurationWizardInstallationState(bool success);

        /// <summary>
        /// Reports one tenant's permissions review settings, keyed by tenantId.
        /// </summary>
        void ReportPermissionsReviewState(PermissionsReviewSettingsDTO settings, int tenantId);

        /// <summary>
        /// Sends the feature event for a completed permissions review.
        /// </summary>
        void SendCompletePermissionsReviewFeature(AdminPermissionsReviewCompletedTemplateData data);

        /// <summary>
        /// Reports the email settings state.
        /// </summary>
        void ReportEmailSettingsState(EmailSettingsDto emailSettings);

        /// <summary>
        /// Reports one tenant's content lifecycle settings.
        /// </summary>
        void ReportContentLifecycleSettingsState(InactiveContentSettingsDto settings, int tenantId);

        /// <summary>
        /// The weekly and all-time stats both take the same summary calculator type.
        /// </summary>
        void ReportWeeklyLifecycleManagementStats(InactiveContentSummaryCalculator summary);

        void ReportAllTimeLifecycleManagementStats(InactiveContentSummaryCalculator inactiveContentSummary);

        /// <summary>
        /// Pushes the custom properties right away.
        /// </summary>
        void ForceUpdateProperties();

        /// <summary>
        /// Records license owner data: the billing contact, delivery contact and order reference
        /// number.
        /// </summary>
        void SetLicenseOwnerData(string billingContactId, string deliveryContactId, string orderRefNumber);

        /// <summary>
        /// Reports the audit log data retention settings.
        /// </summary>
        void ReportAuditLogSettings(AlertableDataRetentionPolicy auditDataRetentionConfig);
        /// <summary>
        /// These per-module reporters take their service as a parameter, so the caller chooses the
        /// service instance.
        /// </summary>
        void ReportScheduledReportCustomProperties(IEnumerable<int> tenantIds, IScheduledReportsService scheduledReportsService);
        void ReportAlertCustomProperties(IEnumerable<int> tenantIds, IAlertService alertService);
        void ReportPolicyEnforcementCustomProperties(IEnumerable<int> tenantIds, IPolicyEnforcementService policyEnforcementService);
        /// <summary>
        /// Takes tenant Guids, while most of the other reporters take int tenant IDs.
        /// </summary>
        void ReportOnAnalyticsAndAdoptionModule(IEnumerable<Guid> enabledTenants);
        void ReportProvisioning(IEnumerable<int> tenantIds, IProvisioningModule provisioningModule);
        /// <summary>
        /// Takes tenant Guids and resolves tenants through the given tenantService.
        /// </summary>
        void ReportTeamsApp(IEnumerable<Guid> tenantGuids, ITenantService tenantService);
    }
}
