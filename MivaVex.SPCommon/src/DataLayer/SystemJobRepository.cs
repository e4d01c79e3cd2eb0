/*
 * Reads one row of the jobs table into a SystemJob, then queues on the repository's UnitOfWork an
 * update built from that same object. The update reads the object's values only when Commit runs,
 * so the caller changes the job first and commits after.
 */
using System;
using MivaVex.SPCommon.Data;
using MivaVex.SPCommon.Enums;

namespace MivaVex.SPCommon.DataLayer
{
    public class SystemJobRepository : RepositoryBase
    {
        /// <summary>
        /// The job's row, or null when there is none. Changes made to the job are written on the
        /// next UnitOfWork.Commit.
        /// </summary>
        public SystemJob GetSystemJobByID(int id)
        {
            SystemJob job = null;

            // The timeout comes from the unit of work's context, so reads and commits share it.
            DatabaseManagerBase.ExecuteCommand(UnitOfWork.Context.CommandTimeout ?? 30,
                "SELECT [ID], [Enabled], [ForceStart], [StartTime], [PeriodType], [Period], [LastRun] FROM [dbo].[SystemJobs] WHERE [ID] = @ID",
                sqlManager =>
                {
                    var command = sqlManager.Create();
                    command.Parameters.AddWithValue("@ID", id);
                    using (var reader = command.ExecuteReader())
                    {
                        // ID is the only filter, and just the first row returned is read.
                        if (reader.Read())
                        {
                            job = new SystemJob
                            {
                                ID = reader.GetInt32(0),
                                Enabled = reader.GetBoolean(1),
                                ForceStart = reader.GetBoolean(2),
                                StartTime = reader.GetDateTime(3),
                                PeriodType = (MaintenancePeriodEnum)reader.GetInt32(4),
                                Period = reader.GetInt32(5),
                                LastRun = reader.IsDBNull(6) ? (DateTime?)null : reader.GetDateTime(6)
                            };
                        }
                    }
                });

            if (job != null)
            {
                // Only Enabled, ForceStart and LastRun are written back; changes to StartTime,
                // PeriodType or Period are not saved. Each call for an existing job queues another
                // update, and all run in order on Commit.
                UnitOfWork.Add("UPDATE [dbo].[SystemJobs] SET [Enabled] = @Enabled, [ForceStart] = @ForceStart, [LastRun] = @LastRun WHERE [ID] = @ID",
                    command =>
                    {
                        command.Parameters.AddWithValue("@Enabled", job.Enabled);
                        command.Parameters.AddWithValue("@ForceStart", job.ForceStart);
                        // A null LastRun is sent as DBNull.Value, which sets the column to NULL; a
                        // plain null would leave the parameter without a value.
                        command.Parameters.AddWithValue("@LastRun", (object)job.LastRun ?? DBNull.Value);
                        command.Parameters.AddWithValue("@ID", job.ID);
                    });
            }

            // Null when no row has the ID; then nothing is queued.
            return job;
        }
    }
}
