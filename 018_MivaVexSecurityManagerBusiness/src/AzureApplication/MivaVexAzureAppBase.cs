/*
 * Describes the permissions an app registration must request and checks whether an existing
 * registration still matches them. Subclasses supply the wanted resources through
 * _requiredResources, which the two Get methods split into delegated (Scope) and application
 * (Role) entries, and which IsApplicationStateValid compares against a fetched registration. The
 * validity check also needs one of the registration's key credentials to carry the hash of the
 * certificate cached for the tenant. A static constructor indexes every OAuthPermission field by
 * its Id so that GetAzurePermissionInfo can look one up.
 */
using Azure;
using MivaVex.SecurityManager.Business.Audit.Helpers;
using MivaVex.SecurityManager.Repository.Identity;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace MivaVex.SecurityManager.Business.AzureApplication
{
    /// <summary>
    /// Concrete subclasses must provide _requiredResources and ensureCertificate.
    /// </summary>
    public abstract class MivaVexAzureAppBase
    {
        /// <summary>
        /// Each field pairs a permission name with an identifier. The same name can appear more
        /// than once with different identifiers, as the two Mail.Send fields show, so lookups go by
        /// Id and not by name.
        /// </summary>
        protected static readonly OAuthPermission
            _permission_Offline_Access = new OAuthPermission("offline_access", "7427e0e9-2fba-42fe-b0c0-848c9e6a8182"),
            _permission_Openid = new OAuthPermission("openid", "37f7f235-527c-4136-accd-4a02d197296e"),
            _permission_User_Read = new OAuthPermission("User.Read", "e1fe6dd8-ba31-4d61-89e7-88639da4683d"),
            _permission_User_Read_All = new OAuthPermission("User.Read.All", "a154be20-db9c-4678-8ab7-66f6cc099a59"),
            _permission_Directory_AccessAsUser_All = new OAuthPermission("Directory.AccessAsUser.All", "0e263e50-5827-48a4-b97c-d940288653c7"),
            _permission_Directory_Read_All = new OAuthPermission("Directory.Read.All", "06da0dbc-49e2-44d2-8312-53f166ab848a"),
            _permission_Group_ReadWrite_All = new OAuthPermission("Group.ReadWrite.All", "4e46008b-f24c-477d-8fff-7bb4ec7aafe0"),
            _permission_Sites_Read_All = new OAuthPermission("Sites.Read.All", "205e70e5-aba6-4c52-a976-6d2d46c48043"),
            _permission_Reports_Read_All = new OAuthPermission("Reports.Read.All", "02e97553-ed7b-43d0-ab3c-f8bace0d040c"),
            _permission_profile = new OAuthPermission("profile", "14dad69e-099b-42c9-810b-d002981feec1"),
            _permission_email = new OAuthPermission("email", "64a6cdd6-aab1-4aaf-94b8-3cc8405e90d0"),
            _permission_Mail_Send_Delegate = new OAuthPermission("Mail.Send", "e383f46e-2787-4529-855e-0e479a3ffac0"),
            _permission_Mail_Send_App = new OAuthPermission("Mail.Send", "b633e1c5-b582-4048-a93e-9f11b44c7e96"),
            _permission_Directory_Read_All_App = new OAuthPermission("Directory.Read.All", "7ab1d382-f21e-4acd-a863-ba3e13f7da61"),
            _permission_Group_ReadWrite_All_App = new OAuthPermission("Group.ReadWrite.All", "62a82d76-70ea-41e2-9197-370581804d09"),
            _permission_Reports_Read_All_App = new OAuthPermission("Reports.Read.All", "230c1aed-a721-4c5d-9cb4-a90514e508ef"),
            _permission_Graph_Sites_FullControl_App = new OAuthPermission("Sites.FullControl.All", "a82116e5-55eb-4c41-a434-62fe8a61c773"),
            _permission_User_Read_All_App = new OAuthPermission("User.Read.All", "df021288-bdef-4463-88db-98f22de89214"),
            _permission_AuditLog_Read_All_App = new OAuthPermission("AuditLog.Read.All ", "b0afded3-3588-46d8-8b3d-9842eff778da"),
            _permission_User_ReadWrite_All_App = new OAuthPermission("User.ReadWrite.All", "741f803b-c850-494e-b5df-cde7c675a1ca"),
            _permission_User_ReadWrite_All = new OAuthPermission("User.ReadWrite.All", "204e0828-b5ca-4ad8-b9f3-f32a958e7cc4"),
            _permission_Directory_ReadWrite_All = new OAuthPermission("Directory.ReadWrite.All", "c5366453-9fb0-48a5-a156-24f0c49a4b84"),
            _permission_TeamsActivity_Send = new OAuthPermission("TeamsActivity.Send", "a267235f-af13-44dc-8385-c1dc93023186"),
            _permission_Presence_Read_All = new OAuthPermission("Presence.Read.All", "9c7a330d-35b3-4aa1-963d-cb2b9f927841"),
            _permission_ActivityFeed_Read = new OAuthPermission("ActivityFeed.Read", "594c1fb6-4f81-4475-ae41-0c394909246c"),
            _permission_ServiceHealth_Read = new OAuthPermission("ServiceHealth.Read", "e2cea78f-e743-4d8f-a16a-75b629a038ae"),
            _permission_AllSites_FullControl = new OAuthPermission("AllSites.FullControl", "56680e0d-d2a3-4ae1-80d8-3c4f2100e3d0"),
            _permission_Sites_FullControl_All = new OAuthPermission("Sites.FullControl.All", "678536fe-1083-478a-9c59-b99265e6b0d3"),
            _permission_Azure_User_Impersonation = new OAuthPermission("user_impersonation", "41094075-9dad-400e-a0bd-54e686782033"),
            _permission_Teams_User_Impersonation = new OAuthPermission("user_impersonation", "921df259-ef26-44e6-b99e-69e13226d635");

        /// <summary>
        /// These are plain string identifiers. They are not of type OAuthPermission, so the static
        /// constructor does not index them.
        /// </summary>
        protected static readonly string 
            _o365ManagementApiId        = "c5393580-f805-4401-95e8-94b7a6ef2fc2",
            _azureServiceManagementApiId = "797f4846-ba00-4fd7-ba43-dac1f8f63013",
            _skypeForBusinessApi        = "39624784-6cbe-4a60-afbe-9f46d10fdb27",
            _sharePointApiId            = "00000003-0000-0ff1-ce00-000000000000",
            _microsoftGraphApiId        = "00000003-0000-0000-c000-000000000000",
            _office365ExchangeOnlineApiId = "00000002-0000-0ff1-ce00-000000000000";

        /// <summary>
        /// Builds one entry per required resource that holds only its Scope accesses. For example,
        /// a resource with one Scope and two Role entries yields an entry with just the Scope.
        /// </summary>
        public virtual List<RequiredResourceAccess> GetDelegatedPermissions()
        {
            var list = new List<RequiredResourceAccess>();
            // _requiredResources is read through the abstract property, so each call uses whatever
            // array the subclass returns at that moment.
            foreach (var perm in _requiredResources)
            {
                list.Add(new RequiredResourceAccess
                {
                    ResourceAccess = perm.ResourceAccess.Where(x => x.Type == TypeEnum.Scope).ToArray(),
                    ResourceAppId = perm.ResourceAppId
                });
            }
            // Resources left with no Scope entries, such as those that declared only roles, are
            // dropped here.
            return list.Where(x => x.ResourceAccess.Any()).ToList();
        }

        /// <summary>
        /// Works like GetDelegatedPermissions but keeps Role accesses instead, so a resource with
        /// only Scope entries is left out of the result.
        /// </summary>
        public virtual List<RequiredResourceAccess> GetApplicationPermissions()
        {
            var list = new List<RequiredResourceAccess>();
            foreach (var perm in _requiredResources)
            {
                list.Add(new RequiredResourceAccess
                {
                    ResourceAccess = perm.ResourceAccess.Where(x => x.Type == TypeEnum.Role).ToArray(),
                    ResourceAppId = perm.ResourceAppId
                });
            }
            return list.Where(x => x.ResourceAccess.Any()).ToList();
        }

        protected abstract X509Certificate2 ensureCertificate(Guid tenantId);

        /// <summary>
        /// Returns true at the first difference it finds, in this order: the registration has no
        /// list, the sets of resource app ids differ, the sets of access ids differ, or the counts
        /// of Scope entries differ. Access ids from all resources are merged into one set, and set
        /// comparison ignores order and duplicates.
        /// </summary>
        protected static bool resourceAccessChanged(Audit.Helpers.AzureApplication azureApplication, RequiredResourceAccess[] requiredResources)
        {
            if(azureApplication.RequiredResourceAccess == null)
            {
                return true;
            }
            /* Resource App Ids */
            if(!new HashSet<string>(azureApplication.RequiredResourceAccess.Select(x => x.ResourceAppId)).SetEquals(
                new HashSet<string>(requiredResources.Select(x => x.ResourceAppId))
                ))
            {
                return true;
            }
            /* Resource Access Ids */
            if (!new HashSet<string>(azureApplication.RequiredResourceAccess.SelectMany(x => x.ResourceAccess.Select(y => y.Id))).SetEquals(
                new HashSet<string>(requiredResources.SelectMany(x => x.ResourceAccess.Select(y => y.Id)))
                ))
            {
                return true;
            }
            /* Resource Access Scopes / Roles */
            if (azureApplication.RequiredResourceAccess.SelectMany(x => x.ResourceAccess.Where(y => y.Type == TypeEnum.Scope).Select(y => y.Type)).Count()
                != requiredResources.SelectMany(x => x.ResourceAccess.Where(y => y.Type == TypeEnum.Scope).Select(y => y.Type)).Count())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false as soon as a check fails, in this order: key credentials present, a cached
        /// certificate for the tenant, a credential matching that certificate's hash, and resource
        /// access unchanged.
        /// </summary>
        public bool IsApplicationStateValid(IHttpClientFactory client, Audit.Helpers.AzureApplication azureApplication, Guid tenantGuid)
        {
            /* Check missing key credentials */
            if (azureApplication.KeyCredentials == null || !azureApplication.KeyCredentials.Any())
            {
                return false;
            }

            var cache = SPO.AzureApplication.AzureApplicationCertificateCache.Instance;
            X509Certificate2 store_cert = null;
            // A 404 from the cache lookup means no certificate is stored for the tenant. It is
            // swallowed so that the null check below reports the state as invalid instead of
            // throwing. Other failures propagate.
            try
            {
                store_cert = cache.GetCertificateForTenant(tenantGuid);
            }
            catch (RequestFailedException ex) when(ex.Status == 404) { }
            if(store_cert == null)
            {
                return false;
            }
            // GetCertHash returns the certificate's SHA-1 hash bytes. These are compared byte by
            // byte with each credential's CustomKeyIdentifier.
            byte[] certHash = store_cert.GetCertHash();

            /* Check certificate thumbprint presence */
            if (azureApplication.KeyCredentials.All(x => x.CustomKeyIdentifier == null || !x.CustomKeyIdentifier.SequenceEqual(certHash)))
            {
                return false;
            }

            if (resourceAccessChanged(azureApplication, _requiredResources))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each subclass supplies this array. The Get methods and the validity check all read it.
        /// </summary>
        protected abstract RequiredResourceAccess[] _requiredResources { get; }

        /// <summary>
        /// The static constructor fills this dictionary once, and afterwards it is only read.
        /// </summary>
        private static readonly Dictionary<string, OAuthPermission> _azurePermissions = new Dictionary<string, OAuthPermission>();
        /// <summary>
        /// Returns null for an unknown id. A null id makes the dictionary lookup throw.
        /// </summary>
        public static OAuthPermission GetAzurePermissionInfo(string id)
        {
            if (_azurePermissions.ContainsKey(id))
            {
                return _azurePermissions[id];
            }
            return null;
        }
        /// <summary>
        /// Static field initializers run before this body, so the permission fields and the
        /// dictionary already exist when reflection reads them. Protected statics count as
        /// NonPublic, so all OAuthPermission fields are found. The type check skips the dictionary
        /// and the string fields.
        /// </summary>
        static MivaVexAzureAppBase()
        {
            foreach(var fieldInfo in typeof(MivaVexAzureAppBase).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            {
                if(fieldInfo.FieldType != typeof(OAuthPermission))
                {
                    continue;
                }
                OAuthPermission permission = (OAuthPermission)fieldInfo.GetValue(null);
                // Add throws on a repeated Id, and that would fail type initialization. The keys
                // are identifiers and not names, so fields that share a name do not collide.
                _azurePermissions.Add(permission.Id, permission);
            }
        }
    }
}
