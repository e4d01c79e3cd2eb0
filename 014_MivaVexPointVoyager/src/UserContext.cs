using System;
using MivaVex.SecurityManager.Base.Interfaces;

namespace MivaVex.Point.Voyager
{
    /// <summary>
    /// The user a report is asked for, sent with every request. Two contexts are equal when
    /// tenant and user match, so only the same user's identical requests share one report.
    /// </summary>
    public class UserContext : IEquatable<UserContext>
    {
        public int TenantId { get; set; }
        public int UserId { get; set; }
        public string Username { get; set; }

        public static UserContext FromSecurityContext(IPointSecurityContext securityContext, int tenantId)
        {
            var user = securityContext.GetUser(tenantId);

            return new UserContext
            {
                TenantId = tenantId,
                UserId = user.Id,
                Username = user.Name
            };
        }

        public bool Equals(UserContext other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return TenantId == other.TenantId && UserId == other.UserId && Username == other.Username;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as UserContext);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (TenantId * 397) ^ UserId;
            }
        }
    }
}
