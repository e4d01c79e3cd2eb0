/*
 * Holds a SQL query whose {0} placeholder must be filled with string.Format before the query is
 * run.
 */
namespace MivaVex.SecurityManager.Office365GroupsWorker.Database
{
  public static class SqlString
  {
    public static string GetGroupsByGroupIds = @"
            SELECT ID, Title, AuditTeamGuid, Email, Visibility, ProxyAddresses, GroupObjectID FROM dbo.ConnectedUnifiedGroups
            WHERE TenantId = @tenantId 
            AND ID IN ({0})";
  }
}
