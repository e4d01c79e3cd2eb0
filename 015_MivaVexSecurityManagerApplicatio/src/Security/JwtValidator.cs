/*
 * Validates user JWTs against the OpenID Connect metadata of the Microsoft identity platform
 * tenant named in the token's tid claim. The tenant GUID selects both the metadata URL and the app
 * client id, whose valid audiences come from IValidAudiencesService. A ConfigurationManager is
 * kept per tenant GUID for the life of this instance, so metadata and signing keys are fetched and
 * cached by that manager. When no matching signing key is found, that tenant's configuration is
 * refreshed and validation is tried once more.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Security;
using MivaVex.SecurityManager.SPO.AzureApplication;
using TokenValidationParameters = Microsoft.IdentityModel.Tokens.TokenValidationParameters;

namespace MivaVex.SecurityManager.Application.Security
{
    public class JwtValidator : IJwtValidator
    {
        private readonly IValidAudiencesService _validAudiencesService;

        /// <summary>
        /// Maps tenant GUID to its metadata manager. Reusing the same instance lets the
        /// RequestRefresh in the catch block affect the configuration that the retry reads.
        /// </summary>
        ConcurrentDictionary<Guid, ConfigurationManager<OpenIdConnectConfiguration>> _configurationManagers =
            new ConcurrentDictionary<Guid, ConfigurationManager<OpenIdConnectConfiguration>>();
        
        public JwtValidator(IValidAudiencesService validAudiencesService)
        {
            _validAudiencesService = validAudiencesService;
        }

        /// <summary>
        /// Retries exactly once, and only for SecurityTokenSignatureKeyNotFoundException. Any other
        /// validation failure, or a second key-not-found, goes to the caller.
        /// </summary>
        public PointClaimsPrincipal ValidateAndGetClaimsPrincipal(string userIdToken)
        {

            try
            {
                return validateAndGetClaimsPrincipalInternal(userIdToken);
            }
            catch (SecurityTokenSignatureKeyNotFoundException)
            {
                // Reads the tid claim again to find which tenant's cached configuration to
                // refresh, so the retry picks up newly published signing keys.
                var tenantGuid = extractTenantGuid(userIdToken);
                getMsalConfiguration(tenantGuid).RequestRefresh();
                
                return validateAndGetClaimsPrincipalInternal(userIdToken);
            }
           

            
        }

        private PointClaimsPrincipal validateAndGetClaimsPrincipalInternal(string userIdToken)
        {
            JwtSecurityTokenHandler tokenHandler = new JwtSecurityTokenHandler();
            
            // The tid claim is read before the signature is checked, but it only chooses which
            // metadata and keys to validate against. ValidateToken below then checks the signature
            // with those keys.
            var tenantGuid = extractTenantGuid(userIdToken);
            var appId = AzureApplicationCertificateCache.Instance.GetAppClientId(tenantGuid);


            // Blocks on the async metadata fetch, because this method and its caller are
            // synchronous.
            var azureConfiguration =
                getMsalConfiguration(tenantGuid).GetConfigurationAsync().GetAwaiter()
                    .GetResult();
            List<string> validAudiences = _validAudiencesService.GetValidAudiences(appId);

            // Accepts the issuer published in the tenant's metadata and also the v2.0 issuer form
            // for the same tenant GUID.
            var validIssuers = new List<string>
            {
                azureConfiguration.Issuer,
                $"https://login.microsoftonline.com/{tenantGuid}/v2.0"
            };

            // Sets audience, issuer, signing keys and lifetime. ValidateAudience is not set and
            // keeps the library default, so ValidAudiences is checked.
            var validationParameters = new TokenValidationParameters
            {
                ValidAudiences = validAudiences,
                ValidateIssuer = true,
                ValidIssuers = validIssuers,
                IssuerSigningKeys = azureConfiguration.SigningKeys,
                ValidateLifetime = true,

            };
            SecurityToken securityToken;
            ClaimsPrincipal claimsPrincipal =
                tokenHandler.ValidateToken(userIdToken, validationParameters, out securityToken);
            return new PointClaimsPrincipal(claimsPrincipal, tenantGuid);
        }

        /// <summary>
        /// Parses the token without validating it. A missing or empty tid gives Guid.Empty rather
        /// than an error, and a tid that is not a GUID throws ArgumentException.
        /// </summary>
        private Guid extractTenantGuid(string userIdToken)
        {
            var jwtSecurityTokenHandler = new JwtSecurityTokenHandler();
            var jwtSecurityToken = jwtSecurityTokenHandler.ReadToken(userIdToken) as JwtSecurityToken;
            if (jwtSecurityToken == null)
            {
                throw new ArgumentException("No security token found");
            }
            var tenantId = jwtSecurityToken.Claims.FirstOrDefault(c => c.Type == "tid");
            Guid tenantGuid = Guid.Empty;

            if (!string.IsNullOrEmpty(tenantId?.Value))
            {
                if (!Guid.TryParse(tenantId?.Value, out tenantGuid))
                {
                    throw new ArgumentException("Invalid user token: Tenant Guid not found");
                }
            }

            return tenantGuid;
        }

        /// <summary>
        /// Creates a manager for the tenant's well-known metadata URL on first use and stores it so
        /// later calls and refreshes share it.
        /// </summary>
        private ConfigurationManager<OpenIdConnectConfiguration> getMsalConfiguration(Guid tenantGuid)
        {
            if (_configurationManagers.ContainsKey(tenantGuid))
            {
                return _configurationManagers[tenantGuid];
            }
            
            var azureUrl = $"https://login.microsoftonline.com/{tenantGuid}/.well-known/openid-configuration";
            ConfigurationManager<OpenIdConnectConfiguration> manager 
                = new ConfigurationManager<OpenIdConnectConfiguration>(azureUrl, new OpenIdConnectConfigurationRetriever());
            _configurationManagers[tenantGuid] = manager;
            return manager;
        }
    }
}
