/*
 * Manages SQL Server logins, database users and role membership through ADO.NET, using a
 * connection string built from parts or given whole. Each operation opens its own connection,
 * switches to the stored database where needed, runs one command and closes the connection in
 * finally. Names spliced into SQL text are escaped for brackets or quotes, while values in
 * predicates go through parameters. The explicit interface methods fix the order of steps:
 * CreateLogin makes the server login before the database user, and both CreateLogin and
 * AssignToRole do nothing for the login that owns the database. Failures are logged and wrapped in
 * exceptions specific to the operation; IsCurrentUserMemberOfSqlRole returns false instead.
 */
using System;
using System.Data.SqlClient;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Installation;
namespace MivaVex.SecurityManager.Business.SQL
{
    public abstract class SQLRoleManagerBase : ISQLRoleManager
    {
        protected readonly string _connectionString;
        /// <summary>
        /// Null or empty means the methods that call ChangeDatabase only when this is set stay on
        /// the connection's default database.
        /// </summary>
        protected readonly string _databaseName;
        public abstract void AddUserToRole(string username);
        /// <summary>
        /// The built string has no Initial Catalog; the database is applied per connection through
        /// ChangeDatabase. Pooling lets the repeated open and close calls reuse physical
        /// connections.
        /// </summary>
        protected SQLRoleManagerBase(string server, string database, string username, string password, bool windowsAuth)
        {
            _databaseName = database;
            var connectionStringBuilder = new SqlConnectionStringBuilder
            {
                DataSource = server,
                UserID = username,
                Password = password,
                IntegratedSecurity = windowsAuth,
                Pooling = true
            };
            _connectionString = connectionStringBuilder.ToString();
        }
        /// <summary>
        /// The database name is taken from Initial Catalog, and the string is kept exactly as
        /// given.
        /// </summary>
        protected SQLRoleManagerBase(string connectionString)
        {
            var connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
            _databaseName = connectionStringBuilder.InitialCatalog;
            _connectionString = connectionString;
        }
        /// <summary>
        /// Doubles each closing bracket so a value stays inside its brackets: a]b becomes [a]]b]. A
        /// null value returns null.
        /// </summary>
        private static string escapeSqlIdentifier(string value)
        {
            return value?.Replace("]", "]]");
        }
        /// <summary>
        /// Doubles single quotes for use inside a quoted literal: it's becomes 'it''s'.
        /// </summary>
        private static string escapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }
        /// <summary>
        /// Looks up the login that owns the stored database and compares it to username, ignoring
        /// case.
        /// </summary>
        public bool IsUserOwnerOfDbOwner(string username)
        {
            var sqlCommandText = "SELECT SUSER_SNAME(owner_sid) FROM sys.databases WHERE name=@databaseName";
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(_connectionString);
                connection.Open();
                using (var command = new SqlCommand())
                {
                    command.Connection = connection;
                    command.CommandText = sqlCommandText;
                    command.Parameters.AddWithValue("@databaseName", _databaseName ?? string.Empty);
                    // When no database matches, ExecuteScalar returns null, so this line throws,
                    // and the error surfaces as RoleCreationException.
                    var result = command.ExecuteScalar().ToString();
                    if (result.Equals(username, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error occurred while running the following sql command:\n" + sqlCommandText, false);
                throw new RoleCreationException(ex);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// SUSER_SID yields NULL for an unknown name, so the count is 0 and the result is false.
        /// </summary>
        public bool LoginExists(string username)
        {
            string sqlCommandText = "SELECT COUNT(*) FROM master..syslogins WHERE sid=SUSER_SID(@username)";
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(_connectionString);
                connection.Open();
                using (var command = new SqlCommand())
                {
                    command.Connection = connection;
                    command.CommandText = sqlCommandText;
                    command.CommandText = sqlCommandText;
                    command.Parameters.AddWithValue("@username", username ?? string.Empty);
                    return Convert.ToInt32(command.ExecuteScalar()) != 0;
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error occurred while running the following sql command:\n" + sqlCommandText, false);
                throw new UserCreationException(ex);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// Creates a database user mapped to the login of the same name, with a default schema of
        /// that name. It is a no-op when UserExists already finds one.
        /// </summary>
        protected void createUser(string username)
        {
            SqlConnection connection = null;
            string sqlCommandText = $"CREATE USER [{escapeSqlIdentifier(username)}] FOR LOGIN [{escapeSqlIdentifier(username)}] WITH DEFAULT_SCHEMA=[{escapeSqlIdentifier(username)}]";
            try
            {
                // UserExists opens its own connection before this one is created.
                if (UserExists(username))
                {
                    return;
                }
                connection = new SqlConnection(_connectionString);
                connection.Open();
                // CREATE USER acts on the current database, so the connection must switch first.
                if (!string.IsNullOrEmpty(_databaseName))
                {
                    connection.ChangeDatabase(_databaseName);
                }
                using (var command = new SqlCommand())
                {
                    command.Connection = connection;
                    command.CommandText = sqlCommandText;
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error occurred while running the following sql command:\n" + sqlCommandText, false);
                throw new UserCreationException(ex);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// Creates a server-level Windows login, so no database switch is needed. It returns early
        /// if the login already exists, so repeated calls do nothing.
        /// </summary>
        protected void createLogin(string username)
        {
            if (LoginExists(username))
            {
                return;
            }
            string sqlCommandText = $"CREATE LOGIN [{escapeSqlIdentifier(username)}] FROM WINDOWS;";
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(_connectionString);
                connection.Open();
                using (var command = new SqlCommand())
                {
                    command.Connection = connection;
                    command.CommandText = sqlCommandText;
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error occurred while running the following sql command:\n" + sqlCommandText, false);
                throw new UserCreationException(ex);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// The three-part name queries the stored database directly. Matching by name or by login
        /// SID also finds a user whose name differs from its login.
        /// </summary>
        public bool UserExists(string username)
        {
            var sqlCommandText = $"SELECT COUNT(*) FROM [{escapeSqlIdentifier(_databaseName)}].sys.database_principals WHERE name=@username OR sid=SUSER_SID(@username)";
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(_connectionString);
                connection.Open();
                using (var command = new SqlCommand())
                {
                    command.Connection = connection;
                    command.CommandText = sqlCommandText;
                    command.CommandText = sqlCommandText;
                    command.Parameters.AddWithValue("@username", username ?? string.Empty);
                    if (Convert.ToInt32(command.ExecuteScalar()) != 0)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error occurred while running the following sql command:\n" + sqlCommandText, false);
                throw new UserCreationException(ex);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// Resolves the database user from the login's SID, then adds that user to the role. A
        /// SqlException with number 15405 is ignored, and any other failure is wrapped.
        /// </summary>
        protected void AddUserToRole(string username, string roleName)
        {
            try
            {
                var sqlScript = $@"
                DECLARE @username nvarchar(max)
                SELECT @username = principal.name FROM [{escapeSqlIdentifier(_databaseName)}].sys.database_principals AS principal WHERE sid=SUSER_SID('{escapeSqlLiteral(username)}')
                EXEC [{escapeSqlIdentifier(_databaseName)}].sys.sp_addrolemember @rolename = '{escapeSqlLiteral(roleName)}', @membername = @username";
                executeSqlScript(sqlScript);
            }
            catch (SqlException ex) when (ex.Number == 15405)
            {
            }
            catch (Exception ex)
            {
                throw new UserAddToRoleException(ex);
            }
        }
        protected void RemoveUserFromRole(string username, string roleName)
        {
            try
            {
                // sp_droprolemember is unqualified, so it runs in the current database, which
                // executeSqlScript sets only when a database name is stored.
                var sqlScript = $@"
                DECLARE @username nvarchar(max)
                SELECT @username = principal.name FROM [{escapeSqlIdentifier(_databaseName)}].sys.database_principals AS principal WHERE sid=SUSER_SID('{escapeSqlLiteral(username)}')
                EXEC sp_droprolemember @rolename = '{escapeSqlLiteral(roleName)}', @membername = @username";
                executeSqlScript(sqlScript);
            }
            catch (Exception ex)
            {
                throw new RemovingUserFromRoleException(ex);
            }
        }
        /// <summary>
        /// Shared runner for scripts without parameters. It logs failures and rethrows them with
        /// the original stack trace; number 15405 is rethrown without logging, because
        /// AddUserToRole ignores it.
        /// </summary>
        protected void executeSqlScript(string sqlScript)
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(_connectionString);
                connection.Open();
                if (!string.IsNullOrEmpty(_databaseName))
                {
                    connection.ChangeDatabase(_databaseName);
                }
                using (var command = new SqlCommand())
                {
                    command.Connection = connection;
                    command.CommandText = sqlScript;
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                if (ex is SqlException {Number: 15405}) throw;
                LogManager.WriteException(ex, "Error occurred while running the following sql command:\n" + sqlScript, false);
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// The owning login is skipped, so no role change is attempted for it.
        /// </summary>
        void ISQLRoleManager.AssignToRole(string user, string roleName)
        {
            if (IsUserOwnerOfDbOwner(user))
                return;
            AddUserToRole(user, roleName);
        }
        void ISQLRoleManager.RemoveUserFromRole(string user, string roleName)
        {
            RemoveUserFromRole(user, roleName);
        }
        bool ISQLRoleManager.RoleExists(string roleName)
        {
            return RoleExists(roleName);
        }
        /// <summary>
        /// The login must exist before CREATE USER ... FOR LOGIN can refer to it, hence this order.
        /// </summary>
        void ISQLRoleManager.CreateLogin(string user)
        {
            if (IsUserOwnerOfDbOwner(user))
                return;
            createLogin(user);
            createUser(user);
        }
        /// <summary>
        /// Checks whether the connecting principal belongs to the role in the stored database.
        /// </summary>
        public bool IsCurrentUserMemberOfSqlRole(string roleName)
        {
            SqlConnection connection = null;
            string sqlCommandText = "SELECT IS_MEMBER(@roleName)";
            try
            {
                connection = new SqlConnection(_connectionString);
                connection.Open();
                if (!string.IsNullOrEmpty(_databaseName))
                {
                    connection.ChangeDatabase(_databaseName);
                }
                int? result;
                using (var command = new SqlCommand())
                {
                    command.Connection = connection;
                    command.CommandText = sqlCommandText;
                    command.Parameters.AddWithValue("@roleName", roleName ?? string.Empty);
                    // A NULL result comes back as DBNull, and the cast throws, so the catch below
                    // turns it into false.
                    result = (int?) command.ExecuteScalar();
                }
                return result == 1;
            }
            catch (Exception ex)
            {
                // Every failure, including connection errors, is reported as not a member.
                return false;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// DATABASE_PRINCIPAL_ID returns NULL, read here as DBNull, when the database has no
        /// principal of that name.
        /// </summary>
        protected bool RoleExists(string roleName)
        {
            string sqlCommandText = "SELECT DATABASE_PRINCIPAL_ID(@roleName)";
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(_connectionString);
                connection.Open();
                if (!string.IsNullOrEmpty(_databaseName))
                {
                    connection.ChangeDatabase(_databaseName);
                }
                object result;
                using (var command = new SqlCommand())
                {
                    command.Connection = connection;
                    command.CommandText = sqlCommandText;
                    command.Parameters.AddWithValue("@roleName", roleName ?? string.Empty);
                    result = command.ExecuteScalar();
                }
                if (result is DBNull)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error occurred while running the following sql command:\n" + sqlCommandText, false);
                throw new RoleCreationException(ex);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// Runs in the stored database through executeSqlScript; errors are logged and rethrown
        /// without wrapping.
        /// </summary>
        public void DeleteUser(string username)
        {
            string sqlScript = $"DROP USER [{escapeSqlIdentifier(username)}];";
            executeSqlScript(sqlScript);
        }

        /// <summary>
        /// Drops a server-level login; errors are logged and rethrown without wrapping.
        /// </summary>
        public void DeleteLogin(string username)
        {
            string sqlScript = $"DROP LOGIN [{escapeSqlIdentifier(username)}];";
            executeSqlScript(sqlScript);
        }

	}
}
