/*
 * Fetches users by tenant and id through the principal repository and keeps them in an in-memory
 * concurrent dictionary keyed by tenant and user id. A timer empties the whole dictionary every 24
 * hours, and entries are then fetched and cached again as they are requested. Lookups with no id
 * or with a tenant id below one skip the cache but still reach the repository.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Timers;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.SaaSComponents;

namespace MivaVex.SecurityManager.Business.RoleBasedSecurity
{
    public class PointUserService : IPointUserService
    {
        /// <summary>
        /// Value-equality key, so two separate key objects with the same tenant and user id find
        /// the same cache entry.
        /// </summary>
        public class PrincipalIDCacheEntryKey : IEquatable<PrincipalIDCacheEntryKey>
        {
            public int TenantId { get; }
            public Guid? UserId { get; }

            public PrincipalIDCacheEntryKey(int tenantId, Guid? userId)
            {
                TenantId = tenantId;
                UserId = userId;
            }

            public bool Equals(PrincipalIDCacheEntryKey other)
            {
                if (other is null) return false;
                if (ReferenceEquals(this, other)) return true;

                return TenantId == other.TenantId && UserId == other.UserId;
            }

            public override bool Equals(object obj)
            {
                if (obj == null) return false;
                if (ReferenceEquals(this, obj)) return true;

                return obj.GetType() == GetType() && Equals((PrincipalIDCacheEntryKey)obj);
            }

            public override int GetHashCode()
            {
                // Example: tenant 2 with no user id gives 2 * 397 = 794, XORed with 0, which stays
                // 794; when an id is present, the Guid's hash is XORed in.
                return (TenantId * 397) ^ (UserId.HasValue ? UserId.GetHashCode() : 0);
            }

            public static bool operator ==(PrincipalIDCacheEntryKey left, PrincipalIDCacheEntryKey right)
            {
                // The static object.Equals returns true for two nulls and false when only one side
                // is null, and only otherwise calls the overridden Equals.
                return Equals(left, right);
            }

            public static bool operator !=(PrincipalIDCacheEntryKey left, PrincipalIDCacheEntryKey right)
            {
                return !Equals(left, right);
            }
        }
        
        private readonly ConcurrentDictionary<PrincipalIDCacheEntryKey, UserDto> _userLookup = new ConcurrentDictionary<PrincipalIDCacheEntryKey, UserDto>();
        private readonly IPrincipalRepository _principalRepository;
        private readonly System.Timers.Timer _cacheReset;

        public PointUserService(IPrincipalRepository principalRepository)
        {
            _principalRepository = principalRepository;

            //Clearing cache each 24 hours
            _cacheReset = new System.Timers.Timer
            {
                Interval = new TimeSpan(24, 0, 0).TotalMilliseconds,
                AutoReset = true,
            };

            _cacheReset.Elapsed += (_, __) => _userLookup.Clear();

            // The first clear comes 86,400,000 milliseconds after construction and then repeats,
            // because AutoReset is true.
            _cacheReset.Start();
        }
        
        public async Task<UserDto> GetPointUser(int tenantId, Guid? userId)
        {
            await new SynchronizationContextRemover();

            UserDto user = getUserCached(tenantId, userId);
            if (user == null)
            {
                // On a cache miss, or when the key cannot be cached, the repository is asked; a
                // null result is returned as it is and is not cached.
                user = await _principalRepository.GetPrincipalForGuid(tenantId, userId);
            }

            if (user != null)
            {
                // Cache hits also pass through here, and setUserCached then finds the key and
                // returns early.
                setUserCached(user);
            }

            return user;
        }

        private UserDto getUserCached(int tenantId, Guid? userId)
        {
            if (!userId.HasValue || tenantId < 1)
                return null;

            var cacheKey = new PrincipalIDCacheEntryKey(tenantId, userId);

            if (_userLookup.ContainsKey(cacheKey))
            {
                return _userLookup[cacheKey];
            }

            return null;
        }

        private void setUserCached(UserDto user)
        {
            if (user == null)
                return;

            // The stored key comes from the returned user's TenantId and Guid, not from the
            // arguments of the lookup.
            var cacheKey = new PrincipalIDCacheEntryKey(user.TenantId, user.Guid);

            // The first cached copy of a user stays; later fetches do not replace it until the
            // timer clears the dictionary.
            if (_userLookup.ContainsKey(cacheKey))
            {
                return;
            }

            _userLookup[cacheKey] = user;
        }
    }
}
