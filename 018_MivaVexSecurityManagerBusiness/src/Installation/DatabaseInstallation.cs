/*
 * Creates, upgrades and checks the program's SQL Server database, and seeds it with tenant,
 * credential, review and default policy rows. InstallDatabase is the entry point. It either
 * creates the database and runs the create and initialize scripts, or reads the stored version and
 * runs each pending Upgrade_*.sql script in version order, taken from disk or from embedded
 * resources depending on the SaaS flag. After either path it may create the service role. All
 * scripts go through executeSqlScript, which splits the text into statements and runs them in turn
 * over one connection. Server-level work uses a connection string without a catalog, while work
 * inside the database uses a catalog-bound string with pooling off, and a database-level DDL
 * trigger is toggled around installation and role creation.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using MivaVex.SecurityManager.Base.Utilities;
using TrackingProgress = MivaVex.SecurityManager.Base.Utilities.TrackingProgress;
using MivaVex.SecurityManager.Business.SQL;
using MivaVex.SecurityManager.Business.Database;
using System.Text;
using System.Data;
using System.Linq;
using System.IO;
using System.Reflection;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Business.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Properties;

namespace MivaVex.SecurityManager.Business.Installation
{
    /// <summary>
    /// The class passes itself into DatabaseUpgradeLifecycleManager, so the upgrade lifecycle can
    /// reach the Enable/DisableDdlModificationAsync pair that is implemented at the end of the
    /// class.
    /// </summary>
    public class DatabaseInstallation : IDbDdlModificationEnabler
    {
        /// <summary>
        /// Database role created by createServiceRole. The progress messages there spell this name
        /// out as literal text, so a rename must change both places.
        /// </summary>
        private const string STR_ServiceRole = "point_service_role";
        /// <summary>
        /// This relative path resolves against the process's current directory, not the assembly
        /// folder, and is read only when the SaaS flag is off.
        /// </summary>
        private const string CreateScriptPath = @"DbScripts\Initialize\CreateDatabaseObjects.sql";
        /// <summary>
        /// Suffix matched against embedded resource names when the SaaS flag is on. Single() then
        /// requires exactly one resource to end with it.
        /// </summary>
        private const string CreateScriptFileName = @"CreateDatabaseObjects.sql";
        /// <summary>
        /// The path and file name of the data seeding script follow the same rules as the two
        /// create-script constants above.
        /// </summary>
        private const string InitializeDataScriptPath = @"DbScripts\Initialize\InitializeDatabaseObjects.sql";
        private const string InitializeDataFileName = @"InitializeDatabaseObjects.sql";
        /// <summary>
        /// Used only by isCurrentDbStateFromProduction. upgradeDedicatedDatabase builds the same
        /// folder from its own literal.
        /// </summary>
        private const string UpgradeDatabaseScriptsDirectory = @"DbScripts\Upgrade";

        /// <summary>
        /// Upgrade does not guarantee an upgrade: InstallDatabase still takes the create path when
        /// the database is missing or empty.
        /// </summary>
        public enum DatabaseInstallTypeEnum
        {
            New,
            Upgrade
        }

        /// <summary>
        /// Outcome of the compatibility check in upgradeDatabase. Error makes the upgrade return
        /// InstallationResult.Error, and DatabaseAlreadyUpToDate returns Success without running
        /// any script.
        /// </summary>
        private enum PreUpgradeCheckStatusEnum
        {
            Error,
            DatabaseAlreadyUpToDate,
            UpgradeNeeded,
        }

        /// <summary>
        /// Has no Initial Catalog, so it can connect before the target database exists. It is used
        /// for CREATE and DROP DATABASE and for the server test.
        /// </summary>
        private readonly string _serverConnectionString;
        private readonly string _applicationDataFolder;
        private readonly string _server;
        /// <summary>
        /// Catalog name used in every DDL statement and compared with SqlConnection.Database in
        /// DatabaseExists.
        /// </summary>
        private readonly string _database;
        /// <summary>
        /// When true, createServiceRole also adds the service account to the role.
        /// </summary>
        private readonly bool _windowsAuthentication;
        /// <summary>
        /// Optional data file path for the ON clause of CREATE DATABASE. When it is null or empty,
        /// the server picks the file location.
        /// </summary>
        private readonly string _databasePath;

        /// <summary>
        /// Compared with SqlConnection.ServerVersion in IsSupportedSQLServerVersion, so any server
        /// whose major version is 10 or higher passes.
        /// </summary>
        private static readonly Version _minimumSupportedSqlVersion = new Version(10, 0);

        /// <summary>
        /// Catalog-bound string with pooling disabled, so each Close ends the server session
        /// instead of keeping it in a pool.
        /// </summary>
        public string ConnectionString { get; }
        /// <summary>
        /// Case-insensitive substring test, which yields false when ConnectionString is null. When
        /// it is true, InstallDatabase skips creating the service role.
        /// </summary>
        public bool IsLocalDb
        {
            get
            {
                return ConnectionString?.Contains("(localdb)", StringComparison.OrdinalIgnoreCase) ?? false;
            }
        }
        /// <summary>
        /// Set only after createNewDatabase has created the database objects.
        /// </summary>
        public bool WasDatabaseCreated { get; private set; }
        /// <summary>
        /// Set after every pending script has run in either upgrade path. It stays false when the
        /// database was already current.
        /// </summary>
        public bool WasDatabaseUpgraded { get; private set; }

        /// <summary>
        /// A database that contains a table with this name is reported by TestDbConnection as
        /// NotSecurityManagerDb.
        /// </summary>
        private const string STR_TargetedDataTable = "Versions";

        private const string SPDocKitTable1 = "SharePointObjects";
        private const string SPDocKitTable2 = "Principals";

        /// <summary>
        /// Written only by the compatibility check in upgradeDatabase. It holds 0.0 until that
        /// check runs.
        /// </summary>
        private Version _initialDatabaseVersion = new Version(0, 0);

        /// <summary>
        /// Derives both strings from one input. The server string keeps every setting of the input
        /// except the catalog, while ConnectionString gets the catalog back and has pooling turned
        /// off.
        /// </summary>
        public DatabaseInstallation(string applicationDataFolder, string connectionString, string databasePath = null)
        {
            _applicationDataFolder = applicationDataFolder;
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
            _server = connectionStringBuilder.DataSource;
            _database = connectionStringBuilder.InitialCatalog;
            _windowsAuthentication = connectionStringBuilder.IntegratedSecurity;
            _databasePath = databasePath;
            // The catalog is removed and then restored because the server string must be captured
            // with ToString in between. Reordering these steps would leave the catalog in the
            // server string.
            connectionStringBuilder.Remove("Initial Catalog");
            _serverConnectionString = connectionStringBuilder.ToString();
            connectionStringBuilder.InitialCatalog = _database;
            connectionStringBuilder.Pooling = false;
            ConnectionString = connectionStringBuilder.ToString();
        }

        /// <summary>
        /// Builds both strings from parts. ConnectTimeout of 5 seconds applies to both, and pooling
        /// stays on only for the server-level string.
        /// </summary>
        public DatabaseInstallation(string applicationDataFolder, string server, string database, string username, string password, bool windows, string databasePath = null)
        {
            _applicationDataFolder = applicationDataFolder;
            _server = server;
            _database = database;
            _windowsAuthentication = windows;
            _databasePath = databasePath;
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder
            {
                DataSource = server,
                UserID = username,
                Password = password,
                IntegratedSecurity = windows,
                Pooling = true,
                ConnectTimeout = 5
            };
            _serverConnectionString = connectionStringBuilder.ToString();
            connectionStringBuilder.InitialCatalog = _database;
            connectionStringBuilder.Pooling = false;
            ConnectionString = connectionStringBuilder.ToString();
        }

        /// <summary>
        /// Treats a database as empty when it has no dbo.Options base table. COUNT returns 0 or 1
        /// here, so 0 gives true and 1 gives false. Unlike DatabaseExists, a failed connection
        /// throws instead of returning a value.
        /// </summary>
        internal bool DatabaseIsEmpty()
        {
            using (SqlConnection dbConnection = new SqlConnection(ConnectionString))
            {
                dbConnection.Open();
                int existingTables;
                using (SqlCommand dbCommand = dbConnection.CreateCommand())
                {
                    dbCommand.CommandText = @"SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE='BASE TABLE' AND TABLE_SCHEMA='dbo' AND TABLE_NAME='Options';";
                    // The timeout is in seconds, so this allows ten minutes.
                    dbCommand.CommandTimeout = 600;
                    existingTables = int.Parse(dbCommand.ExecuteScalar().ToString());
                }
                return existingTables != 1;
            }
        }

        /// <summary>
        /// Reads the version text stored in Options row 1. It returns 0.0 in three cases: the
        /// database is empty, opening fails with error number 4060, or the row is missing. Text
        /// that Version cannot parse throws. Because DatabaseIsEmpty opens its own connection
        /// first, a failure there throws before the 4060 check is reached.
        /// </summary>
        public Version GetDatabaseVersion()
        {
            if (DatabaseIsEmpty())
            {
                return new Version(0, 0);
            }
            using (SqlConnection dbConnection = new SqlConnection(ConnectionString))
            {
                try
                {
                    dbConnection.Open();
                }
                catch (SqlException ex)
                {
                    // Error number 4060 on open is treated as a database that has no version.
                    if (ex.Number == 4060)
                    {
                        return new Version(0, 0);
                    }
                }
                object versionString;
                using (SqlCommand dbCommand = new SqlCommand())
                {
                    dbCommand.Connection = dbConnection;
                    dbCommand.CommandText = @"SELECT OptionValue FROM Options WHERE OptionID = 1";
                    versionString = dbCommand.ExecuteScalar();
                }
                if (versionString == null)
                {
                    return new Version(0, 0);
                }
                // Trim removes surrounding whitespace before parsing, so a value such as " 3.2.0 "
                // still parses.
                Version version = new Version(versionString.ToString().Trim());
                return version;
            }
        }

        /// <summary>
        /// Returns one entry per row of the join, for tenants not marked for deletion. Because the
        /// joins are INNER, a tenant without a CredentialTenantDetails row or a matching credential
        /// is left out.
        /// </summary>
        internal List<ConnectedTenantInfo> GetConnectedTenants()
        {
            List<ConnectedTenantInfo> connectedTenantInfos = new List<ConnectedTenantInfo>();
            using (SqlConnection dbConnection = new SqlConnection(ConnectionString))
            {
                dbConnection.Open();
                SqlCommand dbCommand = new SqlCommand(@"SELECT t.*,
												c.Username as Account,
												ctd.IsGuestOnTenant
											FROM dbo.Tenants t
											INNER JOIN dbo.CredentialTenantDetails ctd ON ctd.TenantGuid = t.TenantGuid
											INNER JOIN dbo.SharePointCredentials c ON c.ID = ctd.CredentialID
											WHERE t.MarkedForDeletion = 0", dbConnection);
                dbCommand.CommandType = CommandType.Text;
                using (SqlDataAdapter adapter = new SqlDataAdapter(dbCommand))
                {
                    var dataTable = new DataTable();
                    adapter.Fill(dataTable);
                    // NULL account and domain values become empty strings. The two privacy columns
                    // are read only if the result has them, so a schema without those columns
                    // yields false instead of throwing.
                    foreach (DataRow row in dataTable.Rows)
                        connectedTenantInfos.Add(new ConnectedTenantInfo
                        {
                            TenantGuid = (Guid)row["TenantGuid"],
                            DisplayName = (string)row["Name"],
                            AdminAccount = row["Account"] != DBNull.Value ? (string)row["Account"] : "",
                            InitialDomain = row["InitialDomain"] != DBNull.Value ? (string)row["InitialDomain"] : "",
                            DefaultDomain = row["DefaultDomain"] != DBNull.Value ? (string)row["DefaultDomain"] : "",
                            StoreAuditLogs = (bool)row["StoreAuditLogs"],
                            ScanOneDrive = (bool)row["ScanOneDrive"],
                            AdminAccountIsGuestOnTenant = (bool)row["IsGuestOnTenant"],
                            ProtectOneDrivePrivacy = dataTable.Columns.Contains("ProtectOneDrivePrivacy") && (bool)row["ProtectOneDrivePrivacy"],
                            ProtectUserPrivacy = dataTable.Columns.Contains("ProtectUserPrivacy") && (bool)row["ProtectUserPrivacy"],
                        });
                }
            }
            return connectedTenantInfos;
        }
        /// <summary>
        /// Builds one script that syncs the database with the given tenant list and then runs it.
        /// The script fills a temp table, merges credentials, tenants and credential links, and
        /// adds a missing default review policy, review options, service principal and four default
        /// policies for each tenant. Parameters are bound through the executeSqlScript callback.
        /// </summary>
        internal void EnsureConnectedTenants(List<ConnectedTenantInfo> connectedTenants)
        {
            StringBuilder commandText = new StringBuilder();
            // The temp table is dropped first if it exists, so a repeat run on the same session
            // does not fail. executeSqlScript runs every statement on one connection, so later
            // statements can see the temp table.
            commandText.Append(@"IF OBJECT_ID('tempdb..#ConnectedTenants') IS NOT NULL
								DROP TABLE #ConnectedTenants

							CREATE TABLE #ConnectedTenants (
								[TenantGuid]				UNIQUEIDENTIFIER NOT NULL,
								[Name]						NVARCHAR (1000) NOT NULL,
								[InitialDomain]				NVARCHAR (255) NOT NULL,
								[DefaultDomain]				NVARCHAR (255) NOT NULL,
								[AdminUsername]				NVARCHAR (200) NOT NULL,
								[AdminAccountIsGuestOnTenant]	BIT NOT NULL,
								[StoreAuditLogs]            BIT NOT NULL,
								[AuditLogsCollectionStartTime] DATETIME NULL,
								[ScanOneDrive]              BIT NOT NULL,
								[ProtectUserPrivacy]		BIT NOT NULL,
								[ProtectOneDrivePrivacy]	BIT NOT NULL)");
            commandText.AppendLine("");
            // Adds one INSERT per tenant. Strings go through escapeScriptLiteral, while GUIDs and
            // bools are interpolated directly; a bool becomes 'True' or 'False', which SQL Server
            // converts to BIT. A privacy flag is stored only together with its parent flag:
            // StoreAuditLogs=false with ProtectUserPrivacy=true stores 'False'. An empty list
            // inserts nothing, so the merges below mark every tenant deleted and remove all
            // credential links.
            foreach (ConnectedTenantInfo connectedTenantInfo in connectedTenants)
            {
                commandText.AppendLine($@"INSERT INTO #ConnectedTenants (TenantGuid,
																			Name,
																			InitialDomain,
																			DefaultDomain,
																			AdminUsername,
																			StoreAuditLogs,
																			ScanOneDrive,
																			AuditLogsCollectionStartTime,
																			AdminAccountIsGuestOnTenant,
																			ProtectUserPrivacy,
																			ProtectOneDrivePrivacy)
																			VALUES ('{connectedTenantInfo.TenantGuid}',
																			'{escapeScriptLiteral(connectedTenantInfo.DisplayName)}',
																			'{escapeScriptLiteral(connectedTenantInfo.InitialDomain)}',
																			'{escapeScriptLiteral(connectedTenantInfo.DefaultDomain)}',
																			'{escapeScriptLiteral(connectedTenantInfo.AdminAccount)}',
																			'{connectedTenantInfo.StoreAuditLogs}',
																			'{connectedTenantInfo.ScanOneDrive}',
																			@DateTimeNow,
																			'{connectedTenantInfo.AdminAccountIsGuestOnTenant}',
																			'{connectedTenantInfo.StoreAuditLogs && connectedTenantInfo.ProtectUserPrivacy}',
																			'{connectedTenantInfo.ScanOneDrive && connectedTenantInfo.ProtectOneDrivePrivacy}')");
            }
            // Credentials are merged before the credential links because the links join on
            // Username to get the credential ID. A tenant missing from the list gets
            // MarkedForDeletion=1, and a listed tenant gets it reset to 0. Links are keyed by
            // tenant and deleted when the tenant is absent. New credentials get an empty password.
            // The ;--DONT_TOUCH_ME marker keeps the MERGE terminator through the splitter.
            commandText.Append(@"--Ensure rows in dbo.SharePointCredentials
							MERGE dbo.SharePointCredentials AS TARGET
							USING (SELECT DISTINCT ct.[AdminUsername]
									FROM #ConnectedTenants ct
									) AS SOURCE
							ON (TARGET.[Username] = SOURCE.[AdminUsername])
							--When no records are matched, insert the incoming records from source table to target table
							WHEN NOT MATCHED BY TARGET
								THEN INSERT ([Username],
											[Password],
											[AreAzureCredentials])
									VALUES (SOURCE.[AdminUsername],
											'',
											1);--DONT_TOUCH_ME

							--Ensure rows in dbo.Tenants
							MERGE dbo.Tenants AS TARGET
							USING #ConnectedTenants AS SOURCE
							ON (TARGET.[TenantGuid] = SOURCE.[TenantGuid])
							--When records are matched, update the records if there is any change
							WHEN MATCHED
								THEN UPDATE SET TARGET.[Name] = SOURCE.[Name],
											TARGET.[InitialDomain] = SOURCE.[InitialDomain],
											TARGET.[DefaultDomain] = SOURCE.[DefaultDomain],
											TARGET.[StoreAuditLogs] = SOURCE.[StoreAuditLogs],
											TARGET.[ScanOneDrive] = SOURCE.[ScanOneDrive],
											TARGET.[ProtectUserPrivacy] = SOURCE.[ProtectUserPrivacy],
											TARGET.[ProtectOneDrivePrivacy] = SOURCE.[ProtectOneDrivePrivacy],
											TARGET.[MarkedForDeletion] = 0
							--When no records are matched, insert the incoming records from source table to target table
							WHEN NOT MATCHED BY TARGET
								THEN INSERT ([TenantGuid],
											[Name],
											[TenantType],
											[MarkedForDeletion],
											[SPVersion],
											[InitialDomain],
											[DefaultDomain],
											[StoreAuditLogs],
											[FirstInstallationDate],
											[AuditLogsCollectionStartTime],
											[ScanOneDrive],
											[ProtectUserPrivacy],
											[ProtectOneDrivePrivacy])
									VALUES (SOURCE.[TenantGuid],
											SOURCE.[Name],
											0,
											0,
											1000,
											SOURCE.[InitialDomain],
											SOURCE.[DefaultDomain],
											SOURCE.[StoreAuditLogs],
											GETUTCDATE(),
											SOURCE.[AuditLogsCollectionStartTime],
											SOURCE.[ScanOneDrive],
											SOURCE.[ProtectUserPrivacy],
											SOURCE.[ProtectOneDrivePrivacy])
							--When there is a row that exists in target and same record does not exist in source then mark it as deleted
							WHEN NOT MATCHED BY SOURCE
								THEN UPDATE SET TARGET.[MarkedForDeletion] = 1;--DONT_TOUCH_ME

							--Ensure rows in dbo.CredentialTenantDetails
							MERGE dbo.CredentialTenantDetails AS TARGET
							USING (SELECT c.[ID] AS [CredentialID],
										  ct.[TenantGuid],
										  ct.[AdminAccountIsGuestOnTenant]
									FROM #ConnectedTenants ct
									INNER JOIN dbo.SharePointCredentials c ON c.[Username] = ct.[AdminUsername]
									) AS SOURCE
							ON (TARGET.[TenantGuid] = SOURCE.[TenantGuid])
							--When records are matched, update the records if there is any change
							WHEN MATCHED
								THEN UPDATE SET TARGET.[CredentialID] = SOURCE.[CredentialID],
											TARGET.[IsGlobalAdmin] = 1,
											TARGET.[IsSharePointAdmin] = 0,
											TARGET.[IsGuestOnTenant] = SOURCE.[AdminAccountIsGuestOnTenant]
							--When no records are matched, insert the incoming records from source table to target table
							WHEN NOT MATCHED BY TARGET
								THEN INSERT ([CredentialID],
											[TenantGuid],
											[IsGlobalAdmin],
											[IsSharePointAdmin],
											[IsGuestOnTenant])
									VALUES (SOURCE.[CredentialID],
											SOURCE.[TenantGuid],
											1,
											0,
											SOURCE.[AdminAccountIsGuestOnTenant])
							--When there is a row that exists in target and same record does not exist in source then mark it as deleted
							WHEN NOT MATCHED BY SOURCE
									THEN DELETE;--DONT_TOUCH_ME ");
            commandText.AppendLine("");
            // Adds the 'All users and shared files' review policy for each tenant lacking one. The
            // source is all of dbo.Tenants, so tenants just marked for deletion are included too.
            commandText.AppendLine(@"MERGE pr.PermissionReviewsPolicies AS T
									USING (SELECT Id
											FROM dbo.Tenants
											) AS S
									ON (T.[TenantId] = S.Id AND T.[Name] = 'All users and shared files')
									WHEN NOT MATCHED BY TARGET
										THEN INSERT (TenantId, IsEnabled, [Name], Recurrence, ReviewScope, ContentLevel)
											VALUES (S.Id, 1, 'All users and shared files', 1, 15, 3);--DONT_TOUCH_ME");
            commandText.AppendLine("");
            // Adds a pr.Options row for each tenant without one, with reviews starting at
            // @FirstPRStartDate.
            commandText.AppendLine(@"MERGE pr.Options AS O
									USING (SELECT Id
											FROM dbo.Tenants
											) AS T
									ON (T.[Id] = O.[TenantID])
									WHEN NOT MATCHED BY TARGET
										THEN INSERT ([TenantID], [RecurrenceValue], [StartTime], [DefaultPolicyId], [ShouldSendReminder], [ReviewDurationInDays], [ReminderDaysBeforeDueDate], [EmailBannerUrl], [EmailCustomMessage], [EmailCustomSubject])
										VALUES (T.[Id], 1, @FirstPRStartDate, NULL, 1, 10, 3, NULL, NULL, NULL);--DONT_TOUCH_ME");
            commandText.AppendLine("");
            // Adds a tenant-level principal (SiteID NULL) for the service user where none exists.
            // The type ID 45 + 20 appears in both the SELECT and the LEFT JOIN match, and the two
            // must stay equal, or the row is inserted again on every run.
            commandText.AppendLine($@"INSERT INTO dbo.Principals (TenantID, Name, DisplayName, PrincipalTypeID)
								SELECT t.ID, '{PointServiceUser.PointServiceUserName}', '{PointServiceUser.PointServiceUserName}', {45 + 20}
								FROM dbo.Tenants t
								LEFT JOIN dbo.Principals p ON p.TenantID = t.Id AND p.SiteID IS NULL AND p.Name = '{PointServiceUser.PointServiceUserName}' AND p.PrincipalTypeID = {45 + 20}
								WHERE p.PrincipalID IS NULL;--DONT_TOUCH_ME");
            // Each call appends an INSERT and returns the names it used, so the parameter binding
            // below uses the same placeholders. Each policy needs its own parameter names. The
            // guest expiration policy is created disabled and the other three enabled.
            var externalUsersPolicy = appendCommandWithPolicy(commandText,
                "Guest Users Expiration (Tenant-Wide)",
                "@ExternalUsersPolicyType",
                "@ExternalUsersPolicyOptions",
                false);
            var minimumOwnersPolicy = appendCommandWithPolicy(commandText,
                "Minimum 2 Owners",
                "@MinimumOwnersPolicyType",
                "@MinimumOwnersPolicyOptions",
                true);
            var maximumOwnersPolicy = appendCommandWithPolicy(commandText,
                "Maximum 5 Owners",
                "@MaximumOwnersPolicyType",
                "@MaximumOwnersPolicyOptions",
                true);
            var orphanedResourcesPolicy = appendCommandWithPolicy(commandText,
                "Orphaned Groups & Teams",
                "@OrphanedGroupsAndTeamsPolicyType",
                "@OrphanedGroupsAndTeamsPolicyOptions",
                true);

            // executeSqlScript invokes this callback on its SqlCommand before each non-empty
            // statement it runs.
            executeSqlScript(commandText.ToString(), dbCommand =>
            {
                // Audit log collection starts six minutes after the current UTC time, and the
                // first permission review starts thirty days after it.
                dbCommand.Parameters.Add("@DateTimeNow", SqlDbType.DateTime).Value = DateTime.UtcNow.AddMinutes(6);
                dbCommand.Parameters.Add("@FirstPRStartDate", SqlDbType.DateTime).Value = DateTime.UtcNow.AddDays(30);

                // The policy type is bound as an int, and the options object is serialized to JSON
                // by PolicyOptions.ConvertOptionsToJson.
                insertPolicyCommandParameters(
                    dbCommand,
                    externalUsersPolicy.policyTypeString,
                    externalUsersPolicy.policyTypeOptionsString,
                    PolicyTypeEnum.ExternalUsersExpirationPolicy,
                    new ExternalUsersExpirationPolicyOptions
                    {
                        PolicyName = externalUsersPolicy.policyName,
                        ShouldSendReminderEmail = true,
                        DaysToResolvePolicy = 15,
                        DaysToSendReminder = 3,
                        AutomaticActionIfNotResolved = PolicyAutomaticActionTypeEnum.RevokeGuestUsers,
                        IncludeUserInFlowMonths = 3,
                        IsOnlyInactiveUsers = true,
                        ResolversTypes = ResolversTypeEnum.GroupOwnersAndAdditionalAdmins,
                        UserInactiveDays = 20
                    });

                insertPolicyCommandParameters(
                    dbCommand,
                    minimumOwnersPolicy.policyTypeString,
                    minimumOwnersPolicy.policyTypeOptionsString,
                    PolicyTypeEnum.MinimumGroupOwnersPolicy,
                    new GroupOwnersPolicyOptions
                    {
                        PolicyName = minimumOwnersPolicy.policyName,
                        ShouldSendReminderEmail = true,
                        DaysToResolvePolicy = 15,
                        DaysToSendReminder = 3,
                        AutomaticActionIfNotResolved = PolicyAutomaticActionTypeEnum.NotifyGroupOwnersOnly,
                        NumberOfOwners = 2,
                        ResolversTypes = ResolversTypeEnum.GroupOwners
                    });

                insertPolicyCommandParameters(
                    dbCommand,
                    maximumOwnersPolicy.policyTypeString,
                    maximumOwnersPolicy.policyTypeOptionsString,
                    PolicyTypeEnum.MaximumGroupOwnersPolicy,
                    new GroupOwnersPolicyOptions
                    {
                        PolicyName = maximumOwnersPolicy.policyName,
                        ShouldSendReminderEmail = true,
                        DaysToResolvePolicy = 15,
                        DaysToSendReminder = 3,
                        AutomaticActionIfNotResolved = PolicyAutomaticActionTypeEnum.NotifyGroupOwnersOnly,
                        NumberOfOwners = 5,
                        ResolversTypes = ResolversTypeEnum.GroupOwners
                    });

                insertPolicyCommandParameters(
                    dbCommand,
                    orphanedResourcesPolicy.policyTypeString,
                    orphanedResourcesPolicy.policyTypeOptionsString,
                    PolicyTypeEnum.OrphanedGroupsAndTeams,
                    new OrphanedGroupsAndTeamsPolicyOptions
                    {
                        PolicyName = orphanedResourcesPolicy.policyName,
                        ShouldSendReminderEmail = true,
                        DaysToResolvePolicy = 15,
                        DaysToSendReminder = 3,
                        AutomaticActionIfNotResolved = PolicyAutomaticActionTypeEnum.RevokeGuestUsers, 
                        ResolversTypes = ResolversTypeEnum.GroupOwnersAndAdditionalAdmins,
                        ProcessType = OrphanedGroupsAndTeamsPolicyProcessTypeEnum.ScanOnly
                    });
            });
        }

        /// <summary>
        /// Appends an INSERT that gives each tenant this policy only if the tenant has no policy of
        /// the same Type. A name match is not required, so an existing policy of that type under
        /// any name blocks the insert. isEnabled becomes a literal 1 or 0.
        /// </summary>
        private (string policyName, string policyTypeString, string policyTypeOptionsString) appendCommandWithPolicy(StringBuilder command, string policyName, string policyTypeString, string policyTypeOptionsString, bool isEnabled)
        {
            command.AppendLine("");
            command.AppendLine($@"INSERT INTO policy.Policies (TenantId, Name, Type, OptionsJson, IsEnabled)
								SELECT
									t.Id,
									'{policyName}',
									{policyTypeString},
									{policyTypeOptionsString},
									{(isEnabled ? '1' : '0')}
								FROM
									dbo.Tenants t
									LEFT JOIN policy.Policies pol ON t.ID = pol.TenantId AND pol.Type = {policyTypeString}
								WHERE
									pol.Id IS NULL"
            );
            return (policyName, policyTypeString, policyTypeOptionsString);
        }

        /// <summary>
        /// The enum value is bound with SqlDbType.Int, so its numeric value is stored in
        /// policy.Policies.Type.
        /// </summary>
        private  void insertPolicyCommandParameters(SqlCommand dbCommand, string policyTypeString, string policyTypeOptionsString, PolicyTypeEnum policyType, PolicyOptions policyOptions)
        {
            dbCommand.Parameters.Add(policyTypeString, SqlDbType.Int).Value = policyType;
            dbCommand.Parameters.Add(policyTypeOptionsString, SqlDbType.NVarChar).Value = PolicyOptions.ConvertOptionsToJson(policyOptions);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the create path runs for New, for Upgrade when the
        /// database is missing or empty, or whenever ForceOverwrite is set. An Upgrade of an
        /// existing non-empty database without overwrite goes to upgradeDatabase. With a tracking
        /// scope, TrackFunc gets Error as its fallback result; without one, exceptions reach the
        /// caller.
        /// </summary>
        public InstallationResult InstallDatabase(DatabaseInstallTypeEnum installType, string serviceAccount, TrackingProgress.TrackingProgressScope trackingProgressScope = null)
        {
            InstallationResult installResult = InstallationResult.Error;
            try
            {
                if (installType == DatabaseInstallTypeEnum.New || installType == DatabaseInstallTypeEnum.Upgrade && (!DatabaseExists() || DatabaseIsEmpty()) || this.ForceOverwrite)
                {
                    const string actionMessage = "Installing database.";
                    const string successMessage = "Successfully installed database.";
                    const string failedCheckErrorMessage = "Error installing database.";
                    Func<InstallationResult> action = createNewDatabase;
                    if (trackingProgressScope != null)
                    {
                        installResult = trackingProgressScope.TrackFunc(action,
                                                                 actionMessage,
                                                                 successMessage,
                                                                 failedCheckErrorMessage,
                                                                 InstallationResult.Error
                                                                );
                    }
                    else
                    {
                        installResult = action();
                    }
                }
                else
                {
                    installResult = upgradeDatabase(trackingProgressScope);
                }
                // The service role is created only after a successful install, never for LocalDB,
                // and only when an account name was supplied.
                if (installResult == InstallationResult.Success && !this.IsLocalDb && !string.IsNullOrEmpty(serviceAccount))
                {
                    installResult = createServiceRole(serviceAccount, trackingProgressScope);
                }
            }
            finally
            {
                // Runs on every exit, including exceptions, but re-enables the DDL trigger only
                // after a successful result. Wait blocks the caller until the toggle finishes.
                if (installResult == InstallationResult.Success)
                    EnableDdlModificationAsync().Wait();
            }
            return installResult;
        }

        /// <summary>
        /// Disables the DDL trigger before any role work, and the finally block re-enables it on
        /// every exit, including the early Error returns.
        /// </summary>
        protected InstallationResult createServiceRole(string serviceAccount, TrackingProgress.TrackingProgressScope trackingProgressScope = null)
        {
            try
            {
                DisableDdlModificationAsync().Wait();
                DatabaseServiceRoleManager dbServiceRoleManager = null;
                Action action = () =>
                {
                    dbServiceRoleManager = new DatabaseServiceRoleManager(STR_ServiceRole, this.ConnectionString);
                    dbServiceRoleManager.CreateRole();
                };
                // Without a scope, exceptions from role creation propagate after the finally
                // block. With a scope, failure is read from IsLastActionSuccess instead.
                if (trackingProgressScope == null)
                {
                    action();
                }
                else
                {
                    trackingProgressScope.TrackAction(
                        action,
                        "Creating SQL role for service account.",
                        "Successfully created the SQL role for the service account.",
                        "Error creating SQL role for service account. Check your SQL permissions.");
                    if (!trackingProgressScope.IsLastActionSuccess)
                    {
                        return InstallationResult.Error;
                    }
                }
                // The account is added to the role only under Windows authentication.
                // dbServiceRoleManager is assigned inside the first action, so the null check
                // skips this step if that action did not get that far.
                if (_windowsAuthentication && dbServiceRoleManager != null)
                {
                    // An empty account falls back to NT AUTHORITY\SYSTEM. InstallDatabase never
                    // passes an empty account, so only other callers of this protected method
                    // reach the fallback.
                    string serviceUsername = string.IsNullOrEmpty(serviceAccount) ? "NT AUTHORITY\\SYSTEM" : serviceAccount;
                    if (!string.IsNullOrEmpty(serviceUsername))
                    {
                        Action action2 = delegate
                        {
                            dbServiceRoleManager.AddUserToRole(serviceUsername);
                        };
                        if (trackingProgressScope == null)
                        {
                            action2();
                        }
                        else
                        {
                            trackingProgressScope.TrackAction(
                                action2,
                                "Adding service account to point_service_role database role.",
                                "Successfully added service account to point_service_role database role.", 
                                "Error adding service account to point_service_role database role. Check your SQL permissions.",
                                true
                            );
                            if (!trackingProgressScope.IsLastActionSuccess)
                            {
                                return InstallationResult.Error;
                            }
                        }
                    }
                }
            }
            finally
            {
                EnableDdlModificationAsync().Wait();
            }
            return InstallationResult.Success;
        }

        /// <summary>
        /// Returns false on any failure to open, so a missing database, a rejected login and an
        /// unreachable server all look the same. The name comparison with _database is exact and
        /// case-sensitive.
        /// </summary>
        public virtual bool DatabaseExists()
        {
            using (SqlConnection dbConnection = new SqlConnection(ConnectionString))
            {
                try
                {
                    dbConnection.Open();
                    return dbConnection.Database == _database;
                }
                catch (Exception)
                {
                    return false;
                }
            } 
        }

        /// <summary>
        /// First runs a compatibility check, wrapped in the tracking scope if one is given. It then
        /// applies the pending scripts through the dedicated or SaaS path. Both the check and the
        /// upgrade return Error as the scope fallback.
        /// </summary>
        private InstallationResult upgradeDatabase(TrackingProgress.TrackingProgressScope trackingProgressScope = null)
        {
            var preUpgradeCheckResult = PreUpgradeCheckStatusEnum.Error;

            Version targetDatabaseVersion = null;
            Version currentDatabaseVersion = null;
            Func<PreUpgradeCheckStatusEnum> action = () =>
            {
                // Only Success and UpdateNeeded continue; every other connection result becomes
                // Error. The exception for a database newer than supported propagates to the
                // caller when no scope is given.
                switch (TestDbConnection())
                {
                    case SecurityManager.Base.Enums.TestConnectionEnum.Success:
                    case SecurityManager.Base.Enums.TestConnectionEnum.UpdateNeeded:
                        this._initialDatabaseVersion = GetDatabaseVersion();
                        if (this.IsInitialVersionGreaterThanTargetVersion(this._initialDatabaseVersion, SupportedDbVersionHelper.RequiredDatabaseVersion))
                        {
                            throw new Exception("The database you are trying to upgrade is newer than the database this application supports.\r\nPlease upgrade the application!");
                        }
                        targetDatabaseVersion = SupportedDbVersionHelper.RequiredDatabaseVersion;
                        // The version is read again before comparing. Version equality compares
                        // all components, so a stored "3.2" differs from a required "3.2.0",
                        // because the missing Build counts as -1.
                        currentDatabaseVersion = GetDatabaseVersion();
                        if (currentDatabaseVersion == targetDatabaseVersion)
                        {
                            return PreUpgradeCheckStatusEnum.DatabaseAlreadyUpToDate;
                        }
                        return PreUpgradeCheckStatusEnum.UpgradeNeeded;
                }
                return PreUpgradeCheckStatusEnum.Error;
            };
            if (trackingProgressScope != null)
            {
                preUpgradeCheckResult = trackingProgressScope.TrackFunc(action,
                                                     "Checking database compatibility.",
                                                     "Successfully determined database compatibility.", 
                                                     "Database compatibility error.",
                                                     PreUpgradeCheckStatusEnum.Error);
            }
            else
            {
                preUpgradeCheckResult = action();
            }
            if (preUpgradeCheckResult == PreUpgradeCheckStatusEnum.Error)
            {
                return InstallationResult.Error;
            }
            if (preUpgradeCheckResult == PreUpgradeCheckStatusEnum.DatabaseAlreadyUpToDate)
            {
                return InstallationResult.Success;
            }
            const string actionMessage = "Upgrading database.";
            const string successMessage = "Successfully upgraded database.";
            const string failedCheckErrorMessage = "Error upgrading database.";
            Func<InstallationResult> action2 = delegate
            {
                // The SaaS flag selects embedded resources; otherwise scripts are read from the
                // folder on disk.
                if (!AppConstants.IsSaaSInstallation)
                {
                    return upgradeDedicatedDatabase(currentDatabaseVersion);
                }
                return upgradePaaSDatabase(currentDatabaseVersion);
            };
            if (trackingProgressScope != null)
            {
                return trackingProgressScope.TrackFunc(action2, actionMessage, successMessage, failedCheckErrorMessage, InstallationResult.Error);
            }
            return action2();
        }

        /// <summary>
        /// Runs upgrade scripts from disk. It writes the server, the database and the versions
        /// before and after the upgrade to a new log file under the application data folder.
        /// </summary>
        private InstallationResult upgradeDedicatedDatabase(Version currentDatabaseVersion)
        {
            DatabaseUpgradeLifecycleManager lifecycleManager = new DatabaseUpgradeLifecycleManager(SupportedDbVersionHelper.RequiredDatabaseVersion, currentDatabaseVersion, ConnectionString, this);
            DateTime now = DateTime.Now;
            // Local time, without zero padding, so month 3 appears as "-3-". Two runs within the
            // same second produce the same file name.
            string text = _applicationDataFolder + $"\\Log\\UpgradeLog-{now.Year}-{now.Month}-{now.Day}-{now.Hour}-{now.Minute}-{now.Second}.log";
            if (!Directory.Exists(_applicationDataFolder + "\\Log"))
            {
                Directory.CreateDirectory(_applicationDataFolder + "\\Log");
            }
            using (StreamWriter streamWriter = new StreamWriter(text))
            {
                streamWriter.WriteLine("Server: " + _server);
                streamWriter.WriteLine("Database: " + _database);
                streamWriter.WriteLine("[{0}] Database Version (before upgrade): {1}", DateTime.Now, currentDatabaseVersion);
                // Scripts are looked up under the current working directory, not under
                // _applicationDataFolder.
                string path = Path.Combine(Directory.GetCurrentDirectory(), "DbScripts\\Upgrade");
                string[] files = Directory.GetFiles(Path.Combine(path), "Upgrade_*.sql");
                lifecycleManager.OnBeforeDatabaseUpgrade();
                // Keeps scripts newer than the current version and no newer than the required one,
                // in ascending order. For example, with current 3.1.0, required 3.3.0 and files
                // 3.0.0 to 3.4.0, it runs 3.2.0 and then 3.3.0.
                try
                {
                    (from x in (from x in files.Select((string x) => new
                    {
                        Path = x,
                        Version = getVersionFromFilename(x)
                    })
                                where x.Version > currentDatabaseVersion && x.Version <= SupportedDbVersionHelper.RequiredDatabaseVersion
                                orderby x.Version
                                select x)
                        select x.Path).ToList().ForEach(delegate (string x)
                        {
                            // The version is re-read from Options row 1 before and after each
                            // script, so the hooks see whatever version each script leaves behind.
                            lifecycleManager.OnBeforeDatabaseUpgradeStep(GetDatabaseVersion());
                            executeSqlScript(ReadSQLScript(x));
                            lifecycleManager.OnAfterDatabaseUpgradeStep(GetDatabaseVersion());
                        });
                    lifecycleManager.OnAfterDatabaseUpgrade();
                }
                catch (Exception)
                {
                    // The failure hook runs before the exception is rethrown. The log file is then
                    // closed without the after-upgrade line, and WasDatabaseUpgraded stays false.
                    lifecycleManager.OnDatabaseUpgradeFailed();
                    throw;
                }
                streamWriter.WriteLine("[{0}] Database Version (after upgrade): {1}", DateTime.Now, GetDatabaseVersion());
                WasDatabaseUpgraded = true;
            }
            return InstallationResult.Success;
        }

        /// <summary>
        /// Takes the text between the last "Upgrade_" and the four-character ".sql" suffix: 8 + 4 =
        /// 12 characters are skipped. For example, "X.Upgrade_3.2.0.sql" has length 19 and num = 2,
        /// so length = 5 and Substring(10, 5) gives "3.2.0".
        /// </summary>
        private Version getVersionFromResourceName(string resourceName)
        {
            int num = resourceName.LastIndexOf("Upgrade_", StringComparison.Ordinal);
            int length = resourceName.Length - num - 12;
            return new Version(resourceName.Substring(num + 8, length));
        }

        /// <summary>
        /// The names passed here come from GetManifestResourceNames of the same assembly, so the
        /// stream lookup finds the resource.
        /// </summary>
        private string getResourceString(string resourceName, Assembly assembly)
        {
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                using (StreamReader streamReader = new StreamReader(stream))
                {
                    return streamReader.ReadToEnd();
                }
            }
        }
        /// <summary>
        /// Same filter, ordering and lifecycle hooks as the dedicated path, but the scripts come
        /// from embedded resources of the executing assembly. No log file is written.
        /// </summary>
        private InstallationResult upgradePaaSDatabase(Version currentDatabaseVersion)
        {
            DatabaseUpgradeLifecycleManager lifecycleManager = new DatabaseUpgradeLifecycleManager(SupportedDbVersionHelper.RequiredDatabaseVersion, currentDatabaseVersion, ConnectionString, this);
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Any resource whose name contains "Upgrade_" and ends with ".sql" is treated as an
            // upgrade script.
            IEnumerable<string> source = from s in assembly.GetManifestResourceNames()
                                         where s.Contains("Upgrade_") && s.EndsWith(".sql")
                                         select s;
            lifecycleManager.OnBeforeDatabaseUpgrade();
            try
            {
                (from x in (from x in source.Select((string x) => new
                {
                    ResourceName = x,
                    Version = getVersionFromResourceName(x)
                })
                            where x.Version > currentDatabaseVersion && x.Version <= SupportedDbVersionHelper.RequiredDatabaseVersion
                            orderby x.Version
                            select x)
                    select x.ResourceName).ToList().ForEach(delegate (string x)
                    {
                        lifecycleManager.OnBeforeDatabaseUpgradeStep(GetDatabaseVersion());
                        string scriptTxt = getResourceString(x, assembly);
                        executeSqlScript(scriptTxt);
                        lifecycleManager.OnAfterDatabaseUpgradeStep(GetDatabaseVersion());
                    });
                lifecycleManager.OnAfterDatabaseUpgrade();
            }
            catch (Exception)
            {
                lifecycleManager.OnDatabaseUpgradeFailed();
                throw;
            }
            WasDatabaseUpgraded = true;
            return InstallationResult.Success;
        }

        /// <summary>
        /// Drops the eight-character "Upgrade_" prefix from the bare file name, so
        /// "Upgrade_3.2.0.sql" gives "3.2.0". Text that Version cannot parse throws.
        /// </summary>
        internal static Version getVersionFromFilename(string fileName)
        {
            return new Version(Path.GetFileNameWithoutExtension(fileName).Substring(8));
        }

        /// <summary>
        /// Splits a script into statements and runs them in order on one open connection, so
        /// session state such as temp tables carries across statements. Before splitting, tildes,
        /// ";WITH" sequences and ";--DONT_TOUCH_ME" markers are replaced with placeholders; each
        /// piece is restored before it runs.
        /// </summary>
        private void executeSqlScript(string sqlScript, Action<SqlCommand> dbCommandAction = null)
        {
            // The doubled backslashes hand the regex the escapes \r\n, so it matches a GO line
            // between CRLF pairs. A GO line with LF-only endings or trailing spaces is not used as
            // a split point.
            string originalString = "\\r\\nGO\\r\\n";
            // The steps run in order: tildes become "||||", GO lines become "~", ";WITH" becomes
            // "||WITH||", ";--DONT_TOUCH_ME" becomes "||#59||", and every remaining ";" becomes
            // "~" before the split on "~". For example, "A;B\r\nGO\r\nC" yields "A", "B" and "C".
            string[] array = Regex.Replace(Regex.Replace(sqlScript.Replace("~", "||||"), originalString, "~"), ";\\s*WITH", "||WITH||").Replace(";--DONT_TOUCH_ME", "||#59||").Replace(";", "~").Split('~');
            string text = null;
            SqlConnection sqlConnection = null;
            try
            {
                sqlConnection = new SqlConnection(ConnectionString);
                sqlConnection.Open();
                using (SqlCommand sqlCommand = new SqlCommand())
                {
                    sqlCommand.Connection = sqlConnection;
                    string[] array2 = array;
                    for (int i = 0; i < array2.Length; i++)
                    {
                        // The placeholders are restored, so a preserved marker runs as a plain ";"
                        // and a CTE keeps its leading "; WITH".
                        text = array2[i].Trim();
                        text = text.Replace("||WITH||", "; WITH");
                        text = text.Replace("||||", "~");
                        text = text.Replace("||#59||", ";");
                        if (!string.IsNullOrEmpty(text))
                        {
                            sqlCommand.CommandText = text;
                            // A timeout of 0 lets a statement run without a time limit.
                            sqlCommand.CommandTimeout = 0;
                            if (dbCommandAction != null)
                                dbCommandAction(sqlCommand);
                            sqlCommand.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // text holds the statement that was running. It is null when the failure came
                // before the first statement, such as on Open, and in that case the exception is
                // rethrown without logging.
                if (string.IsNullOrEmpty(text))
                {
                    throw;
                }
                LogManager.WriteException(ex, "Error occurred while running the following sql command:\n" + text);
                throw;
            }
            finally
            {
                // The connection is closed on every exit because it is created outside a using
                // block.
                if (sqlConnection != null)
                {
                    sqlConnection.Close();
                }
            }
        }

        private string ReadSQLScript(string scriptPath)
        {
            string result;
            using (StreamReader streamReader = new StreamReader(scriptPath))
            {
                result = streamReader.ReadToEnd();
            }
            return result;
        }

        /// <summary>
        /// A strict comparison, so equal versions return false.
        /// </summary>
        private bool IsInitialVersionGreaterThanTargetVersion(Version initialDatabaseVersion, Version databaseVersion)
        {
            return initialDatabaseVersion > databaseVersion;
        }

        /// <summary>
        /// Only the class reads this value. When it is set, InstallDatabase takes the create path,
        /// and createNewDatabase drops any existing database first.
        /// </summary>
        public bool ForceOverwrite { private get; set; }

        /// <summary>
        /// Requires a successful server test; otherwise it returns Error. Exceptions are logged and
        /// rethrown.
        /// </summary>
        private InstallationResult createNewDatabase()
        {
            if (TestServerConnection() != SecurityManager.Base.Enums.TestConnectionEnum.Success)
            {
                return InstallationResult.Error;
            }
            bool flag = false;
            if (ForceOverwrite)
            {
                if (DatabaseExists())
                {
                    dropExistingDatabase();
                    flag = true;
                }
            }
            try
            {
                // The database is created when it was just dropped or does not exist. An existing
                // empty database is reused. An existing non-empty one throws.
                if (flag || !DatabaseExists())
                {
                    createDatabaseSql(_databasePath);
                    setDbRecoveryToSimple();
                } 
                else if (DatabaseExists() && !DatabaseIsEmpty())
                {
                    throw new Exception($"Database {_database} already exists. Choose a different database name or select the overwrite database option.");
                }
                // Runs in both the create and reuse cases, so the scripts always run against a
                // database without an Options table.
                CreateDatabaseObjects();
                WasDatabaseCreated = true;
                return InstallationResult.Success;
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// Doubles closing brackets, so "my]db" becomes "[my]]db]", and null becomes "[]".
        /// </summary>
        private static string quoteSqlIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Doubles single quotes, so "O'Brien" becomes "O''Brien". Null stays null.
        /// </summary>
        private static string escapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// For example, "a;b's" becomes "a' + CHAR(59) + 'b''s", which stays one SQL string once
        /// wrapped in quotes.
        /// </summary>
        private static string escapeScriptLiteral(string value)
        {
            // Semicolons are written as CHAR(59) so the script splitter keeps the literal whole.
            return escapeSqlLiteral(value)?.Replace(";", "' + CHAR(59) + '");
        }

        /// <summary>
        /// Failures are only logged, so installation continues under whatever recovery model the
        /// server assigned.
        /// </summary>
        private void setDbRecoveryToSimple()
        {
            try
            {
                using (SqlConnection dbConnection = new SqlConnection(ConnectionString))
                {
                    dbConnection.Open();
                    using (SqlCommand dbCommand = dbConnection.CreateCommand())
                    {
                        dbCommand.CommandType = CommandType.Text;
                        dbCommand.CommandText = "ALTER DATABASE " + quoteSqlIdentifier(_database) + " SET RECOVERY SIMPLE;";
                        dbCommand.CommandTimeout = 600;
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "", true);
            }
        }

        /// <summary>
        /// Uses the catalog-free connection because the target database does not exist yet. The
        /// file path and the logical file name are escaped as literals.
        /// </summary>
        private void createDatabaseSql(string dbLocation = null)
        {
            using (SqlConnection dbConnection = new SqlConnection(_serverConnectionString))
            {
                dbConnection.Open();
                using (SqlCommand dbCommand = dbConnection.CreateCommand())
                {
                    dbCommand.CommandType = CommandType.Text;
                    dbCommand.CommandText = "CREATE DATABASE " + quoteSqlIdentifier(_database);
                    if (!string.IsNullOrEmpty(dbLocation))
                        dbCommand.CommandText += " ON (NAME='" + escapeSqlLiteral(_database) + "', FILENAME='" + escapeSqlLiteral(dbLocation) + "')";
                    dbCommand.CommandTimeout = 600;
                    dbCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Drops the database over the server-level connection. Any error is logged and rethrown,
        /// which stops createNewDatabase.
        /// </summary>
        private void dropExistingDatabase()
        {
            try
            {
                using (SqlConnection dbConnection = new SqlConnection(_serverConnectionString))
                {
                    dbConnection.Open();
                    // Clears pooled connections in this process so that they do not keep sessions
                    // open on the database being dropped.
                    SqlConnection.ClearAllPools();
                    using (SqlCommand dbCommand = dbConnection.CreateCommand())
                    {
                        dbCommand.CommandType = CommandType.Text;
                        dbCommand.CommandText = "SELECT state_desc FROM sys.databases WHERE name = @databaseName";
                        dbCommand.Parameters.AddWithValue("@databaseName", _database ?? string.Empty);
                        object databaseState = dbCommand.ExecuteScalar();
                        dbCommand.Parameters.Clear();
                        // Single-user mode is attempted only when state_desc is ONLINE. For a name
                        // missing from sys.databases, the scalar is null and the DROP below fails.
                        if (databaseState is string && databaseState.ToString().Equals("Online", StringComparison.InvariantCultureIgnoreCase))
                        {
                            try
                            {
                                // ROLLBACK IMMEDIATE ends other sessions' transactions and
                                // disconnects them. If this fails, the error is ignored and the
                                // DROP is still attempted.
                                dbCommand.CommandText = "ALTER DATABASE " + quoteSqlIdentifier(_database) + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE";
                                dbCommand.ExecuteNonQuery();
                            }
                            catch (Exception) { }
                        }
                        dbCommand.CommandText = "DROP DATABASE " + quoteSqlIdentifier(_database);
                        dbCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// The create script must run before the initialize script because the seed data goes into
        /// the objects the first script makes.
        /// </summary>
        public void CreateDatabaseObjects()
        {
            string createObjectsCommand = getCreateDatabaseObjectsCommand();
            executeSqlScript(createObjectsCommand);
            string initialDataCommand = getInitializeDatabaseObjectsCommand();
            executeSqlScript(initialDataCommand);
        }

        /// <summary>
        /// In SaaS mode, reads the single embedded resource whose name ends with the create script
        /// name. Otherwise, reads the relative path from the current directory.
        /// </summary>
        private string getCreateDatabaseObjectsCommand()
        {
            string sql;
            if (AppConstants.IsSaaSInstallation)
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                string resourceName = (from str in assembly.GetManifestResourceNames()
                                       where str.EndsWith(CreateScriptFileName)
                                       select str).Single<string>();
                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                {
                    using (StreamReader streamReader = new StreamReader(stream))
                    {
                        sql = streamReader.ReadToEnd();
                        return sql;
                    }
                }
            }
            using (StreamReader sr = new StreamReader(CreateScriptPath))
            {
                sql = sr.ReadToEnd();
                return sql;
            }
        }

        /// <summary>
        /// Same lookup as getCreateDatabaseObjectsCommand, but for the initialize script.
        /// </summary>
        private string getInitializeDatabaseObjectsCommand()
        {
            string sql;
            if (AppConstants.IsSaaSInstallation)
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                string resourceName = (from str in assembly.GetManifestResourceNames()
                                       where str.EndsWith(InitializeDataFileName)
                                       select str).Single<string>();
                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                {
                    using (StreamReader streamReader = new StreamReader(stream))
                    {
                        sql = streamReader.ReadToEnd();
                        return sql;
                    }
                }
            }
            using (StreamReader sr = new StreamReader(InitializeDataScriptPath))
            {
                sql = sr.ReadToEnd();
                return sql;
            }
        }

        /// <summary>
        /// Read-only public access to the minimum server version used by TestServerConnection.
        /// </summary>
        public static Version MinimumSupportedSqlVersion => _minimumSupportedSqlVersion;

        /// <summary>
        /// Version text that cannot be parsed is logged and counts as unsupported.
        /// </summary>
        private bool IsSupportedSQLServerVersion(string serverVersion)
        {
            try
            {
                if (new Version(serverVersion) >= _minimumSupportedSqlVersion)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "");
            }
            return false;
        }

        /// <summary>
        /// Decides whether the database state counts as a released one. Versions below 2.1.0, 3.1.0
        /// and 3.2.0 pass outright. Otherwise, the revision in the first line of the matching
        /// upgrade script must equal the revision stored in Options row 1000, and a missing script
        /// gives false.
        /// </summary>
        private async Task<bool> isCurrentDbStateFromProduction()
        {
            Version dbVersion = GetDatabaseVersion();
            if (dbVersion < new Version(2,1,0))
                return true;
            string dbVersionString = $"{dbVersion.Major}.{dbVersion.Minor}.{dbVersion.Build}";
            string upgradeScriptPath = Path.Combine(Directory.GetCurrentDirectory(), UpgradeDatabaseScriptsDirectory, $"Upgrade_{dbVersionString}.sql");
            if (dbVersionString == "3.1.0" || dbVersionString == "3.2.0")
                return true;

            if (!File.Exists(upgradeScriptPath)) return false;

            string firstLine = File.ReadAllLines(upgradeScriptPath).First().Substring(2);
            Version scriptVersion = new Version(firstLine);

            int dbRevision = await getCurrentDatabaseRevisionVersion();

            return scriptVersion.Revision == dbRevision;
        }

        /// <summary>
        /// Convert.ToInt32 returns 0 for a null string and throws for non-numeric text.
        /// </summary>
        private async Task<int> getCurrentDatabaseRevisionVersion()
        {
            string currentDbRevisionVersion = await DbScriptsExecutor.ExecuteSqlScriptScalar(ConnectionString, "SELECT OptionValue FROM dbo.Options WHERE OptionID=1000");
            return Convert.ToInt32(currentDbRevisionVersion);
        }

        /// <summary>
        /// Tests the server first and returns its result unless it is Success; only then does it
        /// run the database test.
        /// </summary>
        public SecurityManager.Base.Enums.TestConnectionEnum TestConnection()
        {
            SecurityManager.Base.Enums.TestConnectionEnum testResult = TestServerConnection();
            if (testResult != SecurityManager.Base.Enums.TestConnectionEnum.Success)
            {
                return testResult;
            }
            return TestDbConnection();
        }

        /// <summary>
        /// Connects without a catalog and checks the server version. Error number 18456 maps to
        /// InvalidLogin; any other failure maps to ConnectionError, and all failures are logged.
        /// </summary>
        internal SecurityManager.Base.Enums.TestConnectionEnum TestServerConnection()
        {
            SqlConnection dbConnection = new SqlConnection();
            try
            {
                dbConnection.ConnectionString = _serverConnectionString;
                dbConnection.Open();
                if (!IsSupportedSQLServerVersion(dbConnection.ServerVersion))
                {
                    return SecurityManager.Base.Enums.TestConnectionEnum.UnsupportedSQLVersion;
                }
                dbConnection.Close();
                return SecurityManager.Base.Enums.TestConnectionEnum.Success;
            }
            catch (SqlException ex)
            {
                if (ex.Number == 18456)
                {
                    LogManager.WriteException(ex, "", true);
                    return SecurityManager.Base.Enums.TestConnectionEnum.InvalidLogin;
                }
                LogManager.WriteException(ex);
                return SecurityManager.Base.Enums.TestConnectionEnum.ConnectionError;
            }
            catch (Exception ex2)
            {
                LogManager.WriteException(ex2);
                return SecurityManager.Base.Enums.TestConnectionEnum.ConnectionError;
            }
            finally
            {
                if (dbConnection.State == ConnectionState.Open)
                {
                    dbConnection.Close();
                }

            }
        }

        /// <summary>
        /// Checks, in order: existence, the foreign-table marker, a pending upgrade (which needs
        /// db_owner), the non-SaaS release check, and a newer-than-supported version. The first
        /// check that matches decides the result.
        /// </summary>
        internal SecurityManager.Base.Enums.TestConnectionEnum TestDbConnection()
        {
            SqlConnection dbConnection = new SqlConnection();
            dbConnection.ConnectionString = this.ConnectionString;
            try
            {
                // DatabaseExists also returns false when the login fails or the server is
                // unreachable, so those cases are reported as DatabaseDoesNotExist.
                if (!this.DatabaseExists())
                {
                    return SecurityManager.Base.Enums.TestConnectionEnum.DatabaseDoesNotExist;
                }
                dbConnection.Open();
                // GetSchema("Tables") lists tables of every schema, so a "Versions" table in any
                // schema triggers the rejection.
                IEnumerable<string> dbTables = dbConnection.GetSchema("Tables").AsEnumerable().Select(r => r["TABLE_NAME"].ToString());
                if (dbTables.Any(r => r == STR_TargetedDataTable))
                {
                    return SecurityManager.Base.Enums.TestConnectionEnum.NotSecurityManagerDb;
                }
                // An empty database reads as version 0.0, so it reports UpdateNeeded when the user
                // is db_owner.
                if (isDatabaseUpgradeRequired())
                {
                    SQLRoleManagerSimple sqlRoleManager = new SQLRoleManagerSimple(this.ConnectionString);
                    if (!sqlRoleManager.IsCurrentUserMemberOfSqlRole("db_owner"))
                    {
                        return SecurityManager.Base.Enums.TestConnectionEnum.InsufficientDbPermissions;
                    }
                    return SecurityManager.Base.Enums.TestConnectionEnum.UpdateNeeded;
                }
                // This check reads AppProperties.IsSaaSInstallation, while the upgrade and script
                // lookups read AppConstants.IsSaaSInstallation.
                if (!AppProperties.IsSaaSInstallation && !isCurrentDbStateFromProduction().GetAwaiter().GetResult())
                {
                    return SecurityManager.Base.Enums.TestConnectionEnum.DevelopmentDebugDb;
                }
                if (isDatabaseNewerThanSupported())
                {
                    return SecurityManager.Base.Enums.TestConnectionEnum.DatabaseVersionNewerThanSupported;
                }
                return SecurityManager.Base.Enums.TestConnectionEnum.Success;
            }
            catch (SqlException ex)
            {
                // Error number 4060 is reported as InvalidLogin.
                if (ex.Number == 4060)
                {
                    LogManager.WriteException(ex, "", true);
                    return SecurityManager.Base.Enums.TestConnectionEnum.InvalidLogin;
                }
                LogManager.WriteException(ex);
                return SecurityManager.Base.Enums.TestConnectionEnum.ConnectionError;
            }
            catch (Exception ex2)
            {
                LogManager.WriteException(ex2);
                return SecurityManager.Base.Enums.TestConnectionEnum.ConnectionError;
            }
            finally
            {
                if (dbConnection.State != ConnectionState.Closed)
                {
                    dbConnection.Close();
                }

            }        }

        /// <summary>
        /// True only when the stored version is strictly higher than the required one.
        /// </summary>
        private bool isDatabaseNewerThanSupported()
        {
            Version currentDatabaseVersion = GetDatabaseVersion();
            Version supportedVersion = SupportedDbVersionHelper.RequiredDatabaseVersion;
            return currentDatabaseVersion > supportedVersion;
        }

        /// <summary>
        /// True when the stored version is below the required one. An empty database reads as 0.0,
        /// so it always needs an upgrade.
        /// </summary>
        private bool isDatabaseUpgradeRequired()
        {
            Version currentDatabaseVersion = GetDatabaseVersion();
            Version supportedVersion = SupportedDbVersionHelper.RequiredDatabaseVersion;
            return currentDatabaseVersion < supportedVersion;
        }

        /// <summary>
        /// Runs ENABLE or DISABLE for the database-level trigger tDLE on ConnectionString. Any
        /// failure is logged and gives false, so callers continue even when the trigger does not
        /// exist.
        /// </summary>
        private async Task<bool> toggleDdlModificationAsync(bool enable)
        {
            // An enable request is kept only when Environment.UserDomainName matches a fixed name,
            // ignoring case. Otherwise, including when the domain name is null, the DISABLE
            // command is sent.
            enable = enable && (Environment.UserDomainName?.Equals("garrivo", StringComparison.OrdinalIgnoreCase) ?? false);
            try
            {
                string actionCommand = (enable ? "ENABLE" : "DISABLE") + " TRIGGER tDLE ON DATABASE";
                return await DbScriptsExecutor.ExecuteSqlScript(ConnectionString, actionCommand);
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Missing trigger", true);
                return false;
            }
        }

        /// <summary>
        /// Passes true to the toggle, which still sends DISABLE unless the domain name matches.
        /// </summary>
        public async Task<bool> EnableDdlModificationAsync()
        {
            return await toggleDdlModificationAsync(true);
        }

        /// <summary>
        /// Always sends the DISABLE command.
        /// </summary>
        public async Task<bool> DisableDdlModificationAsync()
        {
            return await toggleDdlModificationAsync(false);
        }
    }
}
