/*
 * Holds parameterised T-SQL text for reading refresh state: a tenant's autodiscover and users
 * status, a connected security group's status, one site collection with its credential username,
 * and one option value. Each query is a plain static string, and callers must bind the named
 * parameters it uses, such as @tenantId, @groupGuid and @siteId.
 */
namespace MivaVex.SecurityManager.TaskMaster.Database
{
    public static class SqlString
    {
        public static string GetAutodiscoverRefreshStatusByTenantId = @"
	        SELECT [ID], [AutodiscoverLastRefresh], [AutodiscoverSyncStatus], [ScanOneDrive]
	        FROM [dbo].[Tenants]
            WHERE
	            ID = @tenantId";
		
		/// <summary>
		/// Filters on both tenant and group Guid, so a group Guid given with the wrong tenant id
		/// matches no row.
		/// </summary>
		public static string GetSecurityGroupsRefreshStatusByGroupGuid = @"
            SELECT [GroupObjectID], [TenantID], [LastRefresh], [SyncStatus]
	        FROM [dbo].[ConnectedSecurityGroups]
            WHERE
	            TenantId = @tenantId AND
                GroupObjectID = @groupGuid";

        public static string GetUsersRefreshStatusByTenantId = @"
            SELECT [ID], [UsersLastRefresh], [UsersRefreshSyncStatus]
            FROM [dbo].[Tenants]
            WHERE
                ID = @tenantId";

        /// <summary>
        /// Returns the tenant's TenantGuid under the column name TenantID. The credential joins
        /// give one row per credential linked to the tenant Guid, and no row if none is linked. The
        /// last filter drops OneDrive sites unless the tenant scans OneDrive:
        /// IsOneDriveSiteCollection 1 with ScanOneDrive 0 returns nothing.
        /// </summary>
        public static string GetSiteCollectionRefreshStatusById = @"
	        SELECT [connectedSites].[ID] [ID]
		         , [tenants].[TenantGuid] [TenantID]
		         , [connectedSites].[LastRefresh]
		         , [connectedSites].[SyncStatus]
		         , [connectedSites].[Url]
		         , [connectedSites].[IsOneDriveSiteCollection]
		         , [connectedSites].[IsUnifiedGroupSiteCollection]
		         , [connectedSites].[RootWebSPObjectID]
		         , [credentials].Username
	        FROM [dbo].[ConnectedSiteCollections] [connectedSites]
	        JOIN [dbo].[Tenants] [tenants] ON [tenants].ID = [connectedSites].TenantID
	        JOIN [dbo].[CredentialTenantDetails] [ct] ON ct.TenantGuid = [tenants].TenantGuid
	        JOIN [dbo].[SharePointCredentials] [credentials] ON [credentials].ID = [ct].CredentialID
            WHERE 
                [connectedSites].ID = @siteId
                AND (([connectedSites].IsOneDriveSiteCollection = 0) OR [tenants].ScanOneDrive = 1)";

        /// <summary>
        /// Takes no parameters and returns OptionValue from one fixed Options row; if that row is
        /// absent the result set is empty.
        /// </summary>
        public static string GetUnusedContentWorkerIgnoreNonWorkingHoursLimitation = @"
                SELECT 
                    OptionValue 
                FROM 
                    [dbo].[Options]
                WHERE
                    OptionID = 9000
            ";
    }
}
