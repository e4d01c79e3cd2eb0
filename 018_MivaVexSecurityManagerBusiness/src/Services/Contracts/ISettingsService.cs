/*
 * Declares reads and writes of tenant settings: general, email, license report and permissions
 * review settings, plus cached settings, connected-tenant settings and protected API form answers.
 * Most getters come in pairs, keyed either by the integer tenant id or by a Guid. The all-tenants
 * getters return dictionaries keyed by an int.
 */
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.DTO.Tenant;
using MivaVex.SecurityManager.Base.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface ISettingsService
    {
        Task<Dictionary<int, SettingsDto>> GetSettingsForAllTenants();

        Task<SettingsDto> GetSettings(Guid tenantSpId);
        Task<SettingsDto> GetSettings(int tenantId);

        Task<EmailSettingsDto> GetEmailSettings(Guid tenantSpId);
        Task<EmailSettingsDto> GetEmailSettings(int tenantId);

        Task<LicensesReportsSettingsDTO> GetLicensesReportsSettings(int tenantId);
        Task<ICachedSettings> GetCachedSettings(Guid tenantSpId);
        Task<ICachedSettings> GetCachedSettings(int tenantId);

        Task<PermissionsReviewSettingsDTO> GetPermissionsReviewSettings(int tenantId);
        Task<PermissionsReviewSettingsDTO> GetPermissionsReviewSettings(Guid tenantSpId);
        Task<Dictionary<int, PermissionsReviewSettingsDTO>> GetPermissionsReviewSettingsForAllTenants();

        Task UpdatePermissionsReviewSettings(int tenantId, PermissionsReviewSettingsDTO settings);
        Task UpdatePermissionsReviewSettings(Guid tenantSpId, PermissionsReviewSettingsDTO settings);
        /// <summary>
        /// Returns the settings together with an unnamed bool, so callers must unpack both parts of
        /// the tuple.
        /// </summary>
        Task<(SettingsDto, bool)> UpdateSettings(Guid tenantSpId, SettingsDto newSettings);

        Task<List<GenericQuestionAnswerDto>> GetProtectedApiFormAnswers(Guid tenantSpId, IPointSecurityContext pointSecurityContext);
        Task<ConnectedTenantSettingsDTO> GetConnectedTenantSettings(Guid tenantGuid);

        void ClearCache();
        /// <summary>
        /// A Func&lt;int&gt; rather than an int, so the value is produced each time the delegate is
        /// invoked, not fixed when the property is read.
        /// </summary>
        Func<int> MaxConcurrentSharePointWorkers { get; }
        Task UpdateApplicationUri(Uri requestRequestUri);
    }
}
