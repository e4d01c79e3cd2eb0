/*
 * Resolves directory identities for notifications. GetUserDetails turns a numeric recipient id
 * into the user's directory Guid through the principal repository. GetTenantDetails turns a
 * numeric tenant id into the tenant Guid through the tenant repository. Each result is wrapped in
 * a small immutable holder type.
 */
using System;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;

namespace MivaVex.Point.Notifications.Infrastructure.Clients.Identity
{
    class IdentityClient : IIdentityClient
    {
        private readonly IPrincipalRepository _principalRepository;
        private readonly ITenantRepository _tenantRepository;

        public IdentityClient(IPrincipalRepository principalRepository, ITenantRepository tenantRepository)
        {
            _principalRepository = principalRepository;
            _tenantRepository = tenantRepository;
        }

        public async Task<UserDetails> GetUserDetails(int recipientId)
        {
            var userDto = await _principalRepository.GetUser(recipientId);

            // A missing user and a user whose Guid is unset are handled the same way. The caller
            // gets null instead of an exception and must check for it.
            if (userDto == null || !userDto.Guid.HasValue)
            {
                return null;
            }

            return new UserDetails(userDto.Guid.Value);
        }

        public async Task<TenantDetails> GetTenantDetails(int tenantId)
        {
            var tenantGuid = await _tenantRepository.GetTenantGuid(tenantId);

            return new TenantDetails(tenantGuid);
        }
    }

    class UserDetails
    {
        public Guid UserAadId { get; }

        public UserDetails(Guid userAadId)
        {
            UserAadId = userAadId;
        }
    }

    class TenantDetails
    {
        public Guid TenantGuid { get; }

        public TenantDetails(Guid tenantGuid)
        {
            TenantGuid = tenantGuid;
        }
    }

    interface IIdentityClient
    {
        Task<UserDetails> GetUserDetails(int recipientId);
        Task<TenantDetails> GetTenantDetails(int tenantId);
    }
}
