using System;
using MivaVex.SPCommon;
using MivaVex.SPCommon.DataLayer;

namespace MivaVex.SPDocKit.Business.AppDomainWrappers
{
    /// <summary>
    /// Runs in its own app domain and is called through a proxy.
    /// </summary>
    public class ServerRefresher : MarshalByRefObject
    {
        /// <summary>
        /// Records this server, and when it was last seen, in its farm's server list.
        /// </summary>
        public void RefreshServersInFarm()
        {
            int farmDbId = ApplicationProperties.FarmDbID;
            if (farmDbId == -1)
            {
                return;
            }

            DatabaseManagerBase.ExecuteCommand(30,
                "IF EXISTS (SELECT 1 FROM [dbo].[FarmServers] WHERE [FarmID] = @FarmID AND [ServerName] = @ServerName) " +
                "UPDATE [dbo].[FarmServers] SET [LastSeen] = GETDATE() WHERE [FarmID] = @FarmID AND [ServerName] = @ServerName " +
                "ELSE INSERT INTO [dbo].[FarmServers] ([FarmID], [ServerName], [LastSeen]) VALUES (@FarmID, @ServerName, GETDATE())",
                sqlManager =>
                {
                    var command = sqlManager.Create();
                    command.Parameters.AddWithValue("@FarmID", farmDbId);
                    command.Parameters.AddWithValue("@ServerName", Environment.MachineName);
                    command.ExecuteNonQuery();
                });
        }
    }
}
