/*
 * Synchronous contract for SQL role and login handling: checking roles and membership, assigning
 * and removing users, and creating logins.
 */
namespace MivaVex.SecurityManager.Business.SQL
{
    public interface ISQLRoleManager
    {
        void AssignToRole(string user, string roleName);
        bool RoleExists(string roleName);
        bool IsUserOwnerOfDbOwner(string username);
        void RemoveUserFromRole(string user, string roleName);
        void CreateLogin(string user);
        bool IsCurrentUserMemberOfSqlRole(string roleName);
    }
}
