/*
 * Issues and checks per-tenant authentication codes kept in a static MemoryCache under
 * auth_key_{tenantGuid}, each with an absolute 30-minute lifetime. Each code is 60 bytes from
 * RandomNumberGenerator in Base64, so it is always 80 characters.
 */
using MivaVex.SecurityManager.SPO.Caching;
using System;
using System.Runtime.Caching;
using System.Security.Cryptography;

namespace MivaVex.SecurityManager.Business.TenantConnection
{
    public class ConnectTenantAuthenticationCodeManager
    {
        private static readonly MemoryCache _cache = MemoryCacheFactory.Instance();

        private static string getKey(Guid tenantGuid)
        {
            return $"auth_key_{tenantGuid}";
        }

        public static string GenerateAuthenticationCode(Guid tenantGuid)
        {
            string cacheKey = getKey(tenantGuid);

            // store new nonce into cache valid for 30 minutes
            _cache.Add(cacheKey, calculateNonce(), DateTimeOffset.Now.AddMinutes(30));

            // MemoryCache.Add does not overwrite an existing entry. While an unexpired code exists
            // for the tenant, that code is returned, the new nonce is dropped, and the expiry is
            // not reset.
            return (string)_cache.Get(cacheKey);
        }

        public static bool IsAuthenticationCodeValid(Guid tenantGuid, string authenticationCode)
        {
            string cacheKey = getKey(tenantGuid);
            if (!_cache.Contains(cacheKey))
            {
                return false;
            }

            // Ordinal string comparison. A successful check leaves the code cached, so it stays
            // valid until it expires.
            return (string)_cache.Get(cacheKey) == authenticationCode;
        }

        private static string calculateNonce()
        {
            byte[] nonceData = new byte[60];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(nonceData);
            }

            return Convert.ToBase64String(nonceData);
        }
    }
}
