/*
 * Binds one role name when the manager is built, and AddUserToRole and RoleExists act on that
 * role. Both throw a bare Exception when the name is null or empty. That is always the case after
 * the connection-string constructor, which sets no role.
 */
using System;
namespace MivaVex.SecurityManager.Business.SQL
{
    public class SQLRoleManagerSimple : SQLRoleManagerBase
    {
        private readonly string _roleName;
        public SQLRoleManagerSimple(
            string server, string database, string username, string password, bool windowsAuth, string roleName = null) 
            : base(server, database, username, password, windowsAuth)
        {
            _roleName = roleName;
        }
        public SQLRoleManagerSimple(string connectionString) : base(connectionString)
        {
        }
        public override void AddUserToRole(string username)
        {
            if (string.IsNullOrEmpty(_roleName))
            {
                throw new Exception();
            }
            // Delegates to the base method, which ignores SQL error 15405.
            AddUserToRole(username, _roleName);
        }
        public bool RoleExists()
        {
            if (string.IsNullOrEmpty(_roleName))
            {
                throw new Exception();
            }
            return RoleExists(_roleName);
        }
    }
}
