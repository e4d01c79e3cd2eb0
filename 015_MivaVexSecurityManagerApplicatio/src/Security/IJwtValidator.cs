/*
 * Turns a user id token string into a PointClaimsPrincipal through validation.
 */
using MivaVex.SecurityManager.Base.RoleBasedSecurity;

namespace MivaVex.SecurityManager.Application.Security
{
    public interface IJwtValidator
    {
        PointClaimsPrincipal ValidateAndGetClaimsPrincipal(string userIdToken);
    }
}
