using System;
using MivaVex.SPCommon.DataLayer;

namespace MivaVex.SPDocKit.Business.Data
{
    /// <summary>
    /// The service's status log ([dbo].[SystemJobsLog]).
    /// </summary>
    public class SystemJobsLogRepository : RepositoryBase
    {
        /// <summary>
        /// Queues an entry; UnitOfWork.Commit writes it.
        /// </summary>
        public void Insert(string jobName, string status, string message, DateTime date, double memoryUsage)
        {
            UnitOfWork.Add("INSERT INTO [dbo].[SystemJobsLog] ([JobName], [Status], [Message], [Date], [MemoryUsage]) VALUES (@JobName, @Status, @Message, @Date, @MemoryUsage)",
                command =>
                {
                    command.Parameters.AddWithValue("@JobName", jobName);
                    command.Parameters.AddWithValue("@Status", status);
                    command.Parameters.AddWithValue("@Message", message);
                    command.Parameters.AddWithValue("@Date", date);
                    command.Parameters.AddWithValue("@MemoryUsage", memoryUsage);
                });
        }

        /// <summary>
        /// Queues the removal of the entries older than the given date.
        /// </summary>
        public void DeleteOlderThan(DateTime date)
        {
            UnitOfWork.Add("DELETE FROM [dbo].[SystemJobsLog] WHERE [Date] < @Date",
                command => command.Parameters.AddWithValue("@Date", date));
        }
    }
}
