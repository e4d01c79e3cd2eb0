/*
 * Sets up a database role for a service and adds a service account to it, using helpers inherited
 * from SQLRoleManagerBase. CreateRole runs one T-SQL script that creates the role if it is absent
 * and grants it data, ALTER and EXECUTE rights. AddUserToRole normalizes the account name, then
 * creates a login, a database user and the role membership, unless the account already passes the
 * owner check. Either constructor fixes the role name, and every public member uses it. Failures
 * are raised as RoleException subclasses declared here, each holding the original exception.
 */
using System;
using System.Data.SqlClient;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Business.SQL;

namespace MivaVex.SecurityManager.Business.Installation
{
    public class DatabaseServiceRoleManager : SQLRoleManagerBase
    {
        /// <summary>
        /// Role name given at construction; it is used for creation, membership, the existence
        /// check and the error message.
        /// </summary>
        private readonly string _roleName;

        private void AssignToRole(string username, string roleName)
        {
            try
            {
                // Removes the part from the first dot up to the first backslash, so
                // "host.corp\svc" becomes "host\svc" (dot at 4, backslash at 9, five characters
                // removed). If there is no dot, no backslash, or a backslash before the dot,
                // Remove throws and the empty catch keeps the name as given.
                username = username.Remove(username.IndexOf("."), username.IndexOf("\\") - username.IndexOf("."));
            }
            catch
            {
            }

            // When the base check IsUserOwnerOfDbOwner answers true, nothing is created or granted
            // for this account.
            if (IsUserOwnerOfDbOwner(username)) return;

            try
            {
                // The order is login, then database user, then membership, because in SQL Server a
                // database user maps to a server login and only a database user can be a role
                // member.
                createLogin(username);
                createUser(username);

                AddUserToRole(username, roleName);
            }
            catch (RoleException ex)
            {
                // Only RoleException is wrapped, giving a message that asks for a manual grant and
                // names the role and the normalized account; other exceptions pass through
                // unchanged.
                throw new ServiceAccountDatabaseException(ex, _roleName, username);
            }
        }

        public override void AddUserToRole(string username)
        {
            AssignToRole(username, _roleName);
        }

        public DatabaseServiceRoleManager(string roleName, string connectionString)
            : base(connectionString)
        {
            _roleName = roleName;
        }

        /// <summary>
        /// Same as the connection-string constructor, except that the base receives server,
        /// database and credentials as separate parts.
        /// </summary>
        public DatabaseServiceRoleManager(string roleName, string server, string database, string username, string password, bool windowsAuth)
            : base(server, database, username, password, windowsAuth)
        {
            _roleName = roleName;
        }

        public void CreateRole()
        {
            // A null name becomes empty so the quoting below cannot throw.
            string roleName = _roleName ?? string.Empty;
            // Bracket-quotes the name for use as an identifier and doubles any closing bracket, so
            // "App]Role" becomes "[App]]Role]".
            string quotedRoleName = "[" + roleName.Replace("]", "]]") + "]";

            // {0} is the quoted identifier. {1} is the bare name with single quotes doubled, since
            // it sits inside the DATABASE_PRINCIPAL_ID literal. {2} is the quoted name with quotes
            // doubled, since it is spliced into literals that build dynamic GRANT statements. The
            // role is created only if absent, so the script can run again, and EXECUTE is granted
            // on each procedure and user-defined type present at run time by looping over a
            // numbered table variable.
            string sqlScriptCreateUserRole = String.Format(@"
                            IF DATABASE_PRINCIPAL_ID('{1}') IS NULL
                            BEGIN
	                            CREATE ROLE {0}
                            END

                            BEGIN TRY
                                GRANT CONNECT TO {0}
                            END TRY
                            BEGIN CATCH
                            END CATCH

                            GRANT SELECT TO {0}
                            GRANT UPDATE TO {0}
                            GRANT INSERT TO {0}
                            GRANT DELETE TO {0}
                            GRANT ALTER TO {0}


                            DECLARE @SQLCommands TABLE
                            (
	                            Rownum int IDENTITY (1, 1),
	                            Command nvarchar(255)
                            )


                            INSERT INTO @SQLCommands SELECT 'GRANT EXECUTE ON ' + QUOTENAME(SCHEMA_NAME(p.schema_id))  +'.' + QUOTENAME(p.Name) + ' TO {2}' FROM sys.procedures p
                            INSERT INTO @SQLCommands SELECT 'GRANT EXECUTE ON TYPE::' + QUOTENAME(SCHEMA_NAME(userDefinedTypes.schema_id)) + '.' + QUOTENAME(userDefinedTypes.Name) + ' TO {2}' FROM sys.types userDefinedTypes where userDefinedTypes.is_user_defined = 1

                            DECLARE @RowCnt int
                            DECLARE @MaxRows int
                            SELECT @MaxRows=COUNT(*) FROM @SQLCommands
                            SELECT @RowCnt = 1

                            DECLARE @ExecSql nvarchar(255)
                            WHILE @RowCnt <= @MaxRows
                            BEGIN
	                            SELECT @ExecSql = Command FROM @SQLCommands WHERE Rownum = @RowCnt
	                            EXEC sp_executesql @ExecSql	
	                            SELECT @RowCnt = @RowCnt + 1
                            END", quotedRoleName, roleName.Replace("'", "''"), quotedRoleName.Replace("'", "''"));

            try
            {
                executeSqlScript(sqlScriptCreateUserRole);
            }
            catch (SqlException ex)
            {
                //That error is returned by Azure SQL because it does not support that command. 
                if (ex.Message.Contains("Cannot grant, deny, or revoke the connect database permission to roles and application roles."))
                    return;

                // Any other SQL error is wrapped; exceptions that are not SqlException are not
                // caught here.
                throw new RoleCreationException(ex);
            }
        }

        public bool RoleExists()
        {
            // Delegates to the base overload with the stored name.
            return RoleExists(_roleName);
        }
    }

    /// <summary>
    /// Each exception type below pairs a fixed or built user-facing message with the original
    /// exception as its inner exception.
    /// </summary>
    public sealed class RoleCreationException : RoleException
    {
        public RoleCreationException(Exception originalException)
            : base("An error occurred while trying to create the service role.\r\nCheck the Windows Event Viewer for more details.", originalException)
        { }
    }

    public sealed class UserCreationException : RoleException
    {
        public UserCreationException(Exception originalException)
            : base("An error occurred while trying to create the login for a user.\r\nCheck the Windows Event Viewer for more details.", originalException)
        { }
    }

    public sealed class UserAddToRoleException : RoleException
    {
        public UserAddToRoleException(Exception originalException)
            : base("An error occurred while trying add user to role.\r\nCheck the Windows Event Viewer for more details.", originalException)
        { }
    }

    public sealed class ServiceAccountDatabaseException : RoleException
    {
        public ServiceAccountDatabaseException(Exception originalException, string role, string username)
            : base(
            "Please ask your database administrator to manually grant \"" + role + "\" database role on the " +
            AppConstants.ApplicationName + " database to the service account: " + username + ".", originalException)
        { }
    }
}
