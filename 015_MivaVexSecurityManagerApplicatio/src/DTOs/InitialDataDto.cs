using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Reports.Base;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Application.DTOs
{
    /// <summary>
    /// Startup payload sent to the client; also exported to TypeScript.
    /// </summary>
    [TypeScript]
    public class InitialDataDto
    {
        public IEnumerable<TenantInfo> Tenants { get; set; }

        // Suppress this warning, because type name of RegisteredReportInfoDto is indicating its same as RegisteredReportInfo
#pragma warning disable CS0419 // Ambiguous reference in cref attribute
        /// <summary>
        /// Contains list of <see cref="RegisteredReportInfo"/>
        /// </summary>
#pragma warning restore CS0419 // Ambiguous reference in cref attribute
        public IEnumerable<RegisteredReportInfo> Reports { get; set; }

        /// <summary>
        /// Ping service is an Azure Functions instance which automagically scales in response to load.
        /// At system startup, clientAppIds of all healthy instances are stored in this property.
        /// </summary>
        public IEnumerable<string> ClientAppIds { get; set; }
        
        /// <summary>
        /// List of tenants that are allowed to use the new UI (Voyager)
        /// </summary>
        public IEnumerable<Guid> VoyagerEnabledTenants { get; set; }

        public FeatureUsageInitialDataDto FeatureUsage { get; set; }

        public bool IsApplicationLatestVersion { get; set; }

        public LicenseInitialDataDto License { get; set; }

        /// <summary>
        /// Largest data transfer allowed, in bytes.
        /// </summary>
        public long MaxDataTransferSizeInBytes { get; set; }

        public int UnusedContentDays { get; set; }

        public AuditDriveStateEnum AuditDriveState { get; set; }

        public CurrencyCodeEnum DefaultCurrencyCode { get; set; }
    }

    /// <summary>
    /// Same analytics settings as FeatureUsageInfoResponse, without user and license fields.
    /// </summary>
    [TypeScript]
    public class FeatureUsageInitialDataDto
    {
        public string ApiUrl { get; set; }

        public string EnterpriseAppKey { get; set; }

        public string DeviceId { get; set; }

        public bool FeatureUsageEnabled { get; set; }

        public string Domain { get; set; }

        public string ApplicationVersion { get; set; }

        public string InstrumentationKey { get; set; }

        public string RoleInstance { get; set; }    
        
        /// <summary>
        /// The contact and order fields are marked nullable for the generated TypeScript types, so
        /// the client must handle missing values.
        /// </summary>
        [TypeScriptIsNullable]
        public string BillingContactId { get; set; }

        [TypeScriptIsNullable]
        public string DeliveryContactId { get; set; }

        [TypeScriptIsNullable]
        public string OrderRef { get; set; }
    }

    /// <summary>
    /// License details plus the count of licensed users in the tenant.
    /// </summary>
    [TypeScript]
    public class LicenseInitialDataDto
    {
        public LicenseDataDTO GeneralInfo { get; set; }

        public int LicensedUsersInTenant { get; set; }
    }
}
