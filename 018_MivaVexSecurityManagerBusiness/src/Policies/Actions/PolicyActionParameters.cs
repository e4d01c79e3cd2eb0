/*
 * Carries the acting user and the SharePoint authentication context into an action manager, with
 * one constructor for a request principal and one for a service user.
 */
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.RoleBasedSecurity;
using MivaVex.SecurityManager.SPO.Authentication;
using System.Security.Principal;

namespace MivaVex.SecurityManager.Business.Policies.Actions
{
   public class PolicyActionParameters
   {
      public IPointUser User { get; }

      public IPointAuthenticationContext AuthenticationContext { get; }

      public PolicyActionParameters(IPrincipal principal, IPointAuthenticationContext authContext)
      {
         // The `as` cast passes null to PointUser when the principal is not a
         // PointClaimsPrincipal.
         User = new PointUser(principal as PointClaimsPrincipal);
         AuthenticationContext = authContext;
      }

      public PolicyActionParameters(PointServiceUser user)
      {
         // AuthenticationContext stays null on this path.
         User = user;
      }
   }
}
