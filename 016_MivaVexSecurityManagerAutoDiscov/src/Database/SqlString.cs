/*
 * Holds the raw SQL that selects every connected site collection row for one tenant.
 */
namespace MivaVex.SecurityManager.AutoDiscoverWorker.Database
{
	public static class SqlString
	{
		public static string GetConnectedSiteCollections = @"
			SELECT 
				*
			FROM 
				[dbo].[ConnectedSiteCollections]
			WHERE
				TenantId = @tenantId";
	}
}
