/*
 * Keeps ADAL TokenCache objects in a shared MemoryCache, keyed by a string, and creates an empty
 * cache the first time a key is requested. Every read and write happens under one static lock.
 * Entries expire after 30 minutes without use.
 */
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using System;
using System.Linq;
using Microsoft.SharePoint.Client;

namespace MivaVex.SecurityManager.SPO.Authentication.Cache
{
    /// <summary>
    /// TokenCache Manager for SPPoint
    /// </summary>
    public class TokenCacheManager
    {
        private static readonly System.Runtime.Caching.MemoryCache _cache = Caching.MemoryCacheFactory.Instance();
        private static readonly object _myLock = new object();
        
        /// <summary>
        /// A new policy is built on each call. NotRemovable keeps entries from being evicted under
        /// memory pressure, so they leave only through sliding expiration.
        /// </summary>
        private static System.Runtime.Caching.CacheItemPolicy defaultCacheItemPolicy
        {
            get
            {
                return new System.Runtime.Caching.CacheItemPolicy
                {
                    SlidingExpiration = TimeSpan.FromMinutes(30),
                    Priority = System.Runtime.Caching.CacheItemPriority.NotRemovable
                };
            }
        }

        /// <summary>
        /// Get Token Cache From Cache, creating it when missing
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static TokenCache GetTokenCache(string userId)
        {
            try
            {
                lock (_myLock)
                {
                    // The check and the create happen inside one lock, so concurrent callers
                    // asking for the same key get the same instance.
                    if (!_cache.Contains(userId))
                    {
                        // SetTokenCache takes the same lock again, which Monitor allows on the
                        // thread that already holds it.
                        SetTokenCache(userId, new TokenCache());
                    }

                    return _cache.Get(userId) as TokenCache;
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public static void SetTokenCache(string userId, TokenCache value)
        {
            try
            {
                var policy = defaultCacheItemPolicy;
                lock (_myLock)
                {
                    // Set replaces an existing entry and Add inserts a new one; either way the
                    // sliding window starts again.
                    if (_cache.Contains(userId))
                        _cache.Set(userId, value, policy);
                    else
                        _cache.Add(userId, value, policy);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
