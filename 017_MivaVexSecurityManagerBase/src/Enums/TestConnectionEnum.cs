namespace MivaVex.SecurityManager.Base.Enums
{
    /// <summary>
    /// Test connection response statuses.
    /// </summary>
    public enum TestConnectionEnum
    {
        /// <summary>
        /// Only OK means success. Every other value is a warning or error status that the caller
        /// has to handle.
        /// </summary>
        OK = 0,                         // Test connection succeeds
        Error = 1,                      // Test connection fails
        /// <summary>
        /// Values 2 to 9 are stored and compared by number, so append new statuses at the end
        /// rather than renumbering.
        /// </summary>
        UnsupportedSqlServerVersion = 2,// Test connection warning - unsupported SQL Server version
        NoDatabase = 3,                 // Test connection  warning - database not found
        LoginFailed = 4,                // Test connection warning - login failed
        DbOwnerRequired = 5,            // Test connection warning - database owner privileges required
        UpgradeRequired = 6,            // Test connection warning - SQL Server database(s) created with an older version of MivaVex. Cannot perform upgrade. Please create new database(s)
        SharePointDatabase = 7,         // Test connection warning - database is a SharePoint DB
        NonProductionDatabase = 8,       // Test connection warning - database used for testing or deployment purposes
        DatabaseNewerThanSupported = 9, // Test connection error - current database(s) schema is newer than what is supported by this instance of MivaVex.
        DatabaseNotFoundOrCredentialsAreNotValid = 10,
        NotSecurityManagerDb = 11,
        InvalidInstallation = 12,

        // Names other parts use for the members above: each stands for the same value.
        Success = OK,
        ConnectionError = Error,
        InvalidLogin = LoginFailed,
        UnsupportedSQLVersion = UnsupportedSqlServerVersion,
        DatabaseDoesNotExist = NoDatabase,
        DatabaseNotFound = NoDatabase,
        InsufficientDbPermissions = DbOwnerRequired,
        UpdateNeeded = UpgradeRequired,
        AppIsNewerThanDb = UpgradeRequired,
        AppIsOlderThanDb = DatabaseNewerThanSupported,
        DatabaseVersionNewerThanSupported = DatabaseNewerThanSupported,
        DevelopmentDebugDb = NonProductionDatabase
    }
}
