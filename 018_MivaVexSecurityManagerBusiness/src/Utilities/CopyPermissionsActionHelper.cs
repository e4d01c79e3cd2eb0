/*
 * Wraps the permissions service's add/remove-site-admins call for a copy-permissions action, with
 * both operations sharing one set of target sites, tenant, URL and progress notifier.
 * CopySiteAdminPermissions adds the DTO's target principals as admins of the listed sites.
 * RemoveSiteAdminPermissions sends the same request shape with IsRemoveAction set and a single
 * principal built from the stored PrincipalInfo. Both return the boolean the service reports.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums.Permissions;
using MivaVex.SecurityManager.Base.DTO.Permissions;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public class CopyPermissionsActionHelper
    {
        private readonly IPermissionsService _permissionsService;
        private readonly PrincipalInfo _principalInfo;
        private readonly CopyPermissionsDTO _copyPermissionsDTO;
        private readonly List<int> _siteIds;
        private readonly UpdateOnlyNotifier _updateProgressNotifier;

        /// <summary>
        /// All five arguments are stored as given, and the site list is held by reference, so
        /// changes the caller makes to it before a call are seen by that call.
        /// </summary>
        public CopyPermissionsActionHelper(IPermissionsService permissionsService, PrincipalInfo principalInfo, CopyPermissionsDTO copyPermissionsDTO, List<int> siteIds, UpdateOnlyNotifier updateProgressNotifier)
        {
            _permissionsService = permissionsService;
            _principalInfo = principalInfo;
            _copyPermissionsDTO = copyPermissionsDTO;
            _siteIds = siteIds;
            _updateProgressNotifier = updateProgressNotifier;
        }

        public async Task<bool> CopySiteAdminPermissions()
        {
            // This is the add case: the principals come from CopyToPrincipals, and the tenant and
            // URL come from the same DTO that the remove call uses.
            return await _permissionsService.AddRemoveAdminsFromSite(new AddRemoveAdminsDTO()
            {
                Principals = _copyPermissionsDTO.CopyToPrincipals,
                TenantId = _copyPermissionsDTO.TenantId,
                Url = _copyPermissionsDTO.Url,
                Sites = _siteIds,
                IsRemoveAction = false
            }, _updateProgressNotifier);
        }

        public async Task<bool> RemoveSiteAdminPermissions()
        {
            // Removes the one principal described by PrincipalInfo from the same sites, so
            // PrincipalInfo.Id must have a value; reading Value on a null id throws
            // InvalidOperationException.
            return await _permissionsService.AddRemoveAdminsFromSite(new AddRemoveAdminsDTO()
            {
                Principals = new List<PeoplePickerPrincipalDTO>()
                {
                    new PeoplePickerPrincipalDTO()
                    {
                        // The people-picker entry is filled from PrincipalInfo, with DisplayId
                        // taking the display name and Id taking the numeric id as text, so 42
                        // becomes "42".
                        PrincipalType = _principalInfo.PrincipalType,
                        Id = _principalInfo.Id.Value.ToString(),
                        DisplayName = _principalInfo.DisplayName,
                        DisplayId = _principalInfo.DisplayName,
                        Email = _principalInfo.Email,
                        IsExternalUser = _principalInfo.ExternalUser
                    }
                },
                TenantId = _copyPermissionsDTO.TenantId,
                Url = _copyPermissionsDTO.Url,
                Sites = _siteIds,
                IsRemoveAction = true
            }, _updateProgressNotifier);
        }
    }
}
