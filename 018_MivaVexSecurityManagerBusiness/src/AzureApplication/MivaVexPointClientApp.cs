/*
 * Defines the Azure AD app registration for the single-tenant client app: a browser (SPA) client
 * that exposes its own delegated scope and is pre-authorized for the two Teams clients. Create and
 * update both follow the same path. They get a certificate from the subclass, send the full
 * manifest through IAzureAppManager, then patch the identifier URI and pre-authorized apps, and
 * finally pass the app id to the subclass's saveClientAppInfo hook. The patch is a separate second
 * call because the identifier URI embeds the app id, which only exists once the registration has
 * been created. Subclasses supply the display name, the certificate and how app info is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Business.Audit.Helpers;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;

namespace MivaVex.SecurityManager.Business.AzureApplication
{
    using AzureApplication = MivaVex.SecurityManager.Business.Audit.Helpers.AzureApplication;

    /// <summary>
    /// Application type: web application (SPA)
    /// Application type - custom web API
    /// </summary>
    public abstract class MivaVexPointClientApp : MivaVexAzureAppBase, IAzureAppDefinition
    {
        /// <summary>
        /// Base display name for subclasses; the subclass shown here appends an environment suffix
        /// to it.
        /// </summary>
        protected static readonly string AppName = AppConstants.ApplicationName + " Client";
        /// <summary>
        /// Upper bound on application (Role) permissions accepted by GetApplicationPermissions. The
        /// list below holds exactly one Role entry today, so adding a second one makes that method
        /// throw.
        /// </summary>
        private const int CurrentlyAcceptableAppPermissionCount = 1;

        /// <summary>
        /// Scope ID for the app to be accessed by other Microsoft App's, namely:
        /// - Microsoft Teams Desktop or Mobile application: 1fec8e78-bce4-4aaf-ab1b-5451cc387264
        /// - Microsoft Teams Web application: 5e3ce6c0-2b1f-4285-8d4b-75ee78787346
        /// </summary>
        private const string AccessPointClientAppOwnScopeId = "9365eb41-3212-43c0-8162-f0bf9310b1a1";

        /// <summary>
        /// Microsoft teams mobile or desktop app identifier
        /// </summary>
        private const string MicrosoftTeamsMobileOrDesktopApplicationId = "1fec8e78-bce4-4aaf-ab1b-5451cc387264";

        /// <summary>
        /// Microsoft teams id app identifier
        /// </summary>
        private const string MicrosoftTeamsWebApplicationId = "5e3ce6c0-2b1f-4285-8d4b-75ee78787346";

        /// <summary>
        /// The redirect URIs for this application
        /// </summary>
        private readonly string[] _redirectUris;

        /// <summary>
        /// Host part of the identifier URI. When it is null or empty, GenerateApplicationUriId
        /// returns an empty string and the patch leaves IdentifierUris null.
        /// </summary>
        private readonly string _applicationIdUriHostName;

        /// <summary>
        /// Expression-bodied, so every read builds a fresh array, and the manifest, the permission
        /// check and GetResourcesList each get their own copy. All Graph entries are delegated
        /// scopes except the Teams activity entry, which is an application Role; SharePoint gets
        /// one delegated entry.
        /// </summary>
        protected override RequiredResourceAccess[] _requiredResources =>
            new[]
            {
                new RequiredResourceAccess
                {
                    ResourceAppId = _microsoftGraphApiId,
                    ResourceAccess = new[] // delegated permission types
                    {
                        new ResourceAccess
                            { Id = _permission_Directory_AccessAsUser_All.Id, Type = TypeEnum.Scope },
                        new ResourceAccess { Id = _permission_Group_ReadWrite_All.Id, Type = TypeEnum.Scope },
                        new ResourceAccess { Id = _permission_Offline_Access.Id, Type = TypeEnum.Scope },
                        new ResourceAccess { Id = _permission_Openid.Id, Type = TypeEnum.Scope },
                        new ResourceAccess { Id = _permission_profile.Id, Type = TypeEnum.Scope },
                        new ResourceAccess { Id = _permission_email.Id, Type = TypeEnum.Scope },
                        new ResourceAccess { Id = _permission_User_ReadWrite_All.Id, Type = TypeEnum.Scope },
                        new ResourceAccess { Id = _permission_Directory_ReadWrite_All.Id, Type = TypeEnum.Scope },
                        new ResourceAccess { Id = _permission_Presence_Read_All.Id, Type = TypeEnum.Scope },
                        new ResourceAccess { Id = _permission_TeamsActivity_Send.Id, Type = TypeEnum.Role } // for sending notifications to Microsoft Teams
                    }
                },
                new RequiredResourceAccess
                {
                    ResourceAppId = _sharePointApiId,
                    ResourceAccess =
                        new[] // SharePoint requires only Delegated permission for app only
                        {
                            new ResourceAccess { Id = _permission_AllSites_FullControl.Id, Type = TypeEnum.Scope },
                        }
                }
            };

        /// <summary>
        /// Display name written into the manifest on every create and update.
        /// </summary>
        public abstract string GetAppNameForCurrentEnvironment();

        /// <summary>
        /// Builds the full manifest sent on both create and update, so every field set here is
        /// rewritten each time. Identifier URIs and pre-authorized apps are not set here; the later
        /// patch adds them.
        /// </summary>
        public AzureApplication GenerateAppManifest(X509Certificate2 certificate)
        {
            var rawCertificateData = certificate.GetRawCertData();

            // Single-tenant SPA registration. Each configured redirect base gets "/auth" appended,
            // so a base B is registered as B/auth, and the web platform may also issue ID and
            // access tokens through the implicit grant.
            var application = new AzureApplication
            {
                DisplayName = GetAppNameForCurrentEnvironment(),
                RequiredResourceAccess = _requiredResources,
                Web = new Web
                {
                    ImplicitGrantSettings = new ImplicitGrantSettings
                    {
                        EnableIdTokenIssuance = true,
                        EnableAccessTokenIssuance = true
                    },
                    HomePageUrl = AppLinks.HOME_URL
                },
                Spa = new Spa
                    { RedirectUris = _redirectUris.Select(ru => ru + "/auth").ToArray() },
                SignInAudience = "AzureADMyOrg",
                Api = new Api
                {
                    Oauth2PermissionScopes = new[]
                    {
                        new Oauth2PermissionScope
                        {
                            // The scope's Id is the fixed AccessPointClientAppOwnScopeId, the same
                            // Guid the pre-authorization patch lists, so both calls must keep
                            // using that constant.
                            AdminConsentDisplayName = "Allows the app to call the MivaVex Point web APIs as the current user",
                            AdminConsentDescription = "Allows the app to access the user’s profile",
                            UserConsentDisplayName = "The app can access your profile and make requests on your behalf",
                            UserConsentDescription = "Allows the app to call the MivaVex Point web APIs with the same rights as you have",
                            Type = "User",
                            Value = "access_as_user",
                            Id = new Guid(AccessPointClientAppOwnScopeId),
                            IsEnabled = true
                        }
                    }
                },
                KeyCredentials = new[]
                {
                    new KeyCredential
                    {
                        // The certificate hash is the custom identifier and the raw certificate
                        // bytes are the public key. KeyId is a new Guid on each call, so every
                        // update sends a key credential with a different KeyId.
                        CustomKeyIdentifier = certificate.GetCertHash(),
                        KeyId = Guid.NewGuid(),
                        Type = "AsymmetricX509Cert",
                        Usage = "Verify",
                        Key = rawCertificateData
                    }
                },
                Info = new Info
                {
                    PrivacyStatementUrl = AppLinks.PRIVACY_POLICY_URL,
                    TermsOfServiceUrl = AppLinks.TERMS_OF_SERVICE_URL
                }
            };

            return application;
        }

        private AzureApplication generateExposedApiApplicationPropertiesToPatch(Guid applicationId)
        {
            string applicationUriId = GenerateApplicationUriId(applicationId);
            var application = new AzureApplication
            {
                IdentifierUris = string.IsNullOrEmpty(applicationUriId) ? null : new[] { applicationUriId },
                Api = new Api
                {
                    PreAuthorizedApplications = new[]
                    {
                        new PreAuthorizedApplication
                        {
                            AppId = MicrosoftTeamsWebApplicationId,
                            DelegatedPermissionIds = new List<Guid>
                                { new Guid(AccessPointClientAppOwnScopeId) }
                        },
                        new PreAuthorizedApplication
                        {
                            AppId = MicrosoftTeamsMobileOrDesktopApplicationId,
                            DelegatedPermissionIds = new List<Guid>
                                { new Guid(AccessPointClientAppOwnScopeId) }
                        }
                    }
                }
            };
            return application;
        }

        /// <summary>
        /// Values are stored as given; the redirect array is only dereferenced later, when
        /// GenerateAppManifest runs.
        /// </summary>
        protected MivaVexPointClientApp(string[] redirectUris, string applicationIdUriHostName)
        {
            _redirectUris = redirectUris;
            _applicationIdUriHostName = applicationIdUriHostName;
        }

        /// <summary>
        /// Subclass hook for recording the registered app. It runs after the identifier patch
        /// whether or not that patch succeeded.
        /// </summary>
        protected abstract void saveClientAppInfo(Guid tenantGuid, string appId, string certificateThumbPrint);

        /// <summary>
        /// The certificate must exist before the manifest is built because its key goes into
        /// KeyCredentials. The post-setup patch needs the AppId and object Id returned by creation.
        /// The patch result is not checked, and the created application is returned either way.
        /// </summary>
        public async Task<AzureApplication> CreateAzureApplicationAsync(IHttpClientFactory client,
            IAzureAppManager azureAppManager, Guid tenantGuid)
        {
            X509Certificate2 certificate = ensureCertificate(tenantGuid);

            var application = await azureAppManager
                .CreateAzureServiceApplicationAsync(client, GenerateAppManifest(certificate));

            await performPostApplicationSetupAsync(client, azureAppManager, tenantGuid, application.AppId, application.Id, certificate);

            return application;
        }

        /// <summary>
        /// Returns false when the manifest update fails, and in that case skips both the patch and
        /// saveClientAppInfo. Otherwise it returns the post-setup patch result.
        /// </summary>
        public async Task<bool> UpdateAzureApplicationAsync(IHttpClientFactory client, IAzureAppManager azureAppManager,
            Guid tenantGuid, AzureApplication azureApplication)
        {
            X509Certificate2 certificate = ensureCertificate(tenantGuid);

            // Firstly, make sure that the app is updated in every valid way
            bool result = await azureAppManager
                .UpdateAzureServiceApplicationAsync(
                    client,
                    azureApplication.Id,
                    GenerateAppManifest(certificate));

            if (!result)
            {
                return false;
            }

            // Make sure that the application URI ID is correctly set
            return await performPostApplicationSetupAsync(client, azureAppManager, tenantGuid, azureApplication.AppId, azureApplication.Id, certificate);
        }

        /// <summary>
        /// appObjectId addresses the registration in the update call, while appId is parsed into a
        /// Guid for the identifier URI. new Guid throws FormatException if appId is not a Guid
        /// string.
        /// </summary>
        private async Task<bool> performPostApplicationSetupAsync(IHttpClientFactory client,
            IAzureAppManager azureAppManager, Guid tenantGuid, string appId, string appObjectId, X509Certificate2 certificate)
        {
            var result = await azureAppManager.UpdateAzureServiceApplicationAsync(
                    client,
                    appObjectId,
                    generateExposedApiApplicationPropertiesToPatch(new Guid(appId)));

            saveClientAppInfo(tenantGuid, appId, certificate.Thumbprint);

            return result;
        }

        public Task<bool> UpsertAzureApplicationLogoAsync(IHttpClientFactory client,
            IAzureAppManager azureAppManager, string objectId)
        {
            // Delegates directly to the manager with the registration's object id.
            return azureAppManager.UpsertAzureServiceApplicationLogoAsync(client, objectId);
        }

        /// <summary>
        /// The base list is returned unchanged; the check only guards this class's own list. The
        /// single Teams activity Role gives a count of 1, which passes, whereas a second Role entry
        /// would give 2 and throw.
        /// </summary>
        public override List<RequiredResourceAccess> GetApplicationPermissions()
        {
            var result = base.GetApplicationPermissions();

            // 1 - Chained call to first select all ResourceAccess elements from every RequiredResourceAccess element in base
            // 2 - Count those whose property 'Type' is 'Role' (app permissions)
            var appCount = _requiredResources.SelectMany(x => x.ResourceAccess)
                .Count(x => x.Type == TypeEnum.Role);

            // If more than CurrentlyAcceptableAppPermissionCount then it means that a developer has added an application permission to the list
            // and also has not updated this validation method
            if (appCount > CurrentlyAcceptableAppPermissionCount)
            {
                throw new InvalidOperationException(
                    "Please make sure that the application permissions in the Point Client App are really required. If so, increment the failure treshold.");
            }

            return result;
        }

        public List<string> GetResourcesList()
        {
            // One entry per resource block, in declaration order: Graph, then SharePoint.
            return _requiredResources.Select(x => x.ResourceAppId).ToList();
        }

        public string GenerateApplicationUriId(Guid applicationId)
        {
            // An empty host name yields an empty string, which the patch turns into null
            // IdentifierUris instead of an invalid URI.
            if (string.IsNullOrEmpty(_applicationIdUriHostName))
            {
                return "";
            }
            return $"api://{_applicationIdUriHostName}/{applicationId}";
        }
    }
}
