/*
 * Inserts one row per run into DatabaseAnalytics, holding the current time and the total size of
 * the database's files in megabytes.
 */
using System;
using MivaVex.Common.SystemJobs;
using MivaVex.SPCommon.DataLayer;
using MivaVex.SPCommon.Maintenance;

namespace MivaVex.SPDocKit.Business.Maintenance.DatabaseAnalytics
{
    /// <summary>
    /// Records the application database's size (MB) for the database analytics.
    /// </summary>
    public class DatabaseAgent : SystemJobAgent
    {
        public override SystemJobTypeEnum JobType
        {
            get { return SystemJobTypeEnum.DatabaseAnalytics; }
        }

        public override void Run()
        {
            // sys.database_files gives size in 8 KB pages, so pages times 8 is KB and divided by
            // 1024 is MB: 12800 pages give 100 MB. The CAST to BIGINT keeps the sum from
            // overflowing int.
            DatabaseManagerBase.ExecuteCommand(300,
                "INSERT INTO [dbo].[DatabaseAnalytics] ([Date], [SizeMB]) SELECT @Date, SUM(CAST([size] AS BIGINT)) * 8 / 1024.0 FROM sys.database_files",
                sqlManager =>
                {
                    var command = sqlManager.Create();
                    command.Parameters.AddWithValue("@Date", DateTime.Now);
                    command.ExecuteNonQuery();
                });
        }
    }
}
