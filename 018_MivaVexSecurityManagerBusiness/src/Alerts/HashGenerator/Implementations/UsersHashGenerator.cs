/*
 * Builds per-user hash input from tenant id, scope, type and user id; UserAlertHashInfo adds the
 * user id to the tenant info.
 */
using MivaVex.SecurityManager.Base.Enums.Alerts;

namespace MivaVex.SecurityManager.Business.Alerts.HashGenerator.Implementations
{
    public class UsersHashGenerator : AlertHashGeneratorBase<UserAlertHashInfo>
    {
        public UsersHashGenerator(UserAlertHashInfo info) : base(info)
        {
        }

        protected override string generateHashInput(AlertTypeEnum alertType, AlertScopeEnum alertScope)
        {
            // As in the other generators, each "$" here is literal text inside the hashed string.
            return $"users/{hashInfo.TenantId}/{alertScope}/${alertType}/${hashInfo.UserId}";
        }
    }

    public class UserAlertHashInfo : AlertHashInfo
    {
        public int UserId { get; private set; }

        public UserAlertHashInfo(int tenantId, int userId) : base(tenantId)
        {
            UserId = userId;
        }
    }
}
