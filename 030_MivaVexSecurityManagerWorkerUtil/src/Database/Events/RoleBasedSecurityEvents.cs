using System;
using System.Linq;

namespace MivaVex.SecurityManager.WorkerUtils.Database.Events
{
    /// <summary>
    /// All events that are correcting the role based security data
    /// </summary>
    public class RoleBasedSecurityEvents
    {
        /// <summary>
        /// Calculates and sets the admin data for the site
        /// </summary>
        /// <param name="siteId"></param>
        public static void CalculateAndSetAdminDataForSite(int siteId)
        {
            // Calls the stored procedure that recalculates and stores admin data for the site.
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[rbs].[CalculateAndSetAdminDataForSite]", sqlCmdManager =>
            {
                var command = sqlCmdManager.Create();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.Parameters.Add("@SiteID", System.Data.SqlDbType.Int).Value = siteId;

                command.ExecuteNonQuery();
            });
        }

        /// <summary>
        /// Calculates the number of external users on the site
        /// </summary>
        /// <param name="siteId"></param>
        /// <returns></returns>
        public static int CalculateExternalUsersOnSite(int siteId)
        {
            // Stays 0 when the procedure returns no row, NULL or a non-integer value.
            int numberOfExternalUsersOnSite = 0;
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[rbs].[CalculateExternalUsersOnSite]", sqlCmdManager =>
             {
                 var command = sqlCmdManager.Create();
                 command.CommandType = System.Data.CommandType.StoredProcedure;
                 command.Parameters.Add("@SiteID", System.Data.SqlDbType.Int).Value = siteId;

                 var result = command.ExecuteScalar();

                 // ExecuteScalar gives null for no rows and DBNull for a NULL value; the type
                 // check rejects both.
                 if (result != DBNull.Value && result is int)
                 {
                     numberOfExternalUsersOnSite = (int)result;
                 }
             });

            return numberOfExternalUsersOnSite;
        }


        /// <summary>
        /// Removes users that are no longer administrators from the site's content review
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="siteId"></param>
        public static void RemoveFormerAdministratorsFromInactiveContentReview(int tenantId, int siteId)
        {
            // The procedure name differs from the method name; both refer to removing
            // non-administrators from the site's content review.
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[ic].[RemoveNonAdministratorsFromSiteContentReview]", sqlCmdManager =>
            {
                var command = sqlCmdManager.Create();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.Parameters.Add("@TenantId", System.Data.SqlDbType.Int).Value = tenantId;
                command.Parameters.Add("@SiteId", System.Data.SqlDbType.Int).Value = siteId;

                command.ExecuteNonQuery();
            });
        }
    }
}
