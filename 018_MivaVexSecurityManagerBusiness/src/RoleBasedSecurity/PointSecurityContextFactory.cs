/*
 * Creates security contexts from either a claims principal or an IPointUser and passes the same
 * four injected services into each context it builds. The principal overload wraps the claims
 * principal in a PointUser and delegates to the user overload, so both paths share the user-name
 * check. The elevated variant builds PointElevatedSecurityContext from the same arguments.
 */
using System;
using System.Security.Principal;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;

// ReSharper disable once CheckNamespace
namespace MivaVex.SecurityManager.Business.RoleBasedSecurity
{
    // theoretically methods dealing with SecurityContext generation should be in static factory
    // due no other easy option with SaaS etc. this is instance
    // ReSharper disable once UnusedMember.Global
    public class PointSecurityContextFactory : IPointSecurityContextFactory
    {
        private readonly IPointRolesService _pointRolesService;
        private readonly ISecurityRepository _securityRepository;
        private readonly IPointUserService _pointUserService;
        private readonly IPrincipalRepository _principalRepository;

        public PointSecurityContextFactory(IPointRolesService pointRolesService, ISecurityRepository securityRepository, IPointUserService pointUserService, IPrincipalRepository principalRepository)
        {
            _pointRolesService = pointRolesService;
            _securityRepository = securityRepository;
            _pointUserService = pointUserService;
            _principalRepository = principalRepository;
        }

        public IPointSecurityContext CreateSecurityContext(IPrincipal principal)
        {
            // A null principal, or any principal that is not a PointClaimsPrincipal, makes the
            // cast yield null and ends in ArgumentNullException.
            var adPrincipal = principal as PointClaimsPrincipal;
            if (adPrincipal == null) throw new ArgumentNullException(nameof(principal), "Invalid security token");

            return CreateSecurityContext(new PointUser(adPrincipal));
        }

        public IPointSecurityContext CreateSecurityContext(IPointUser pointUser)
        {
            // A null or empty user name throws ArgumentException, so a PointUser built from an id
            // alone, which has no user name, gets no context.
            if (String.IsNullOrEmpty(pointUser.UserName)) throw new ArgumentException("Invalid security token", "userName");
            
            return new PointSecurityContext(pointUser, _pointRolesService, _securityRepository, _pointUserService, _principalRepository);
        }

        public IPointSecurityContext CreateElevatedSecurityContext(IPointUser pointUser)
        {
            // The same user-name check guards elevated contexts.
            if (String.IsNullOrEmpty(pointUser.UserName)) throw new ArgumentException("Invalid security token", "userName");

            return new PointElevatedSecurityContext(pointUser, _pointRolesService, _securityRepository, _pointUserService, _principalRepository);
        }
    }
}
