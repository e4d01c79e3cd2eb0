/*
 * Reorganizes every index of every table in the application database in one command run through
 * DatabaseManagerBase.
 */
using MivaVex.Common.SystemJobs;
using MivaVex.SPCommon.DataLayer;
using MivaVex.SPCommon.Maintenance;

namespace MivaVex.SPDocKit.Business.Maintenance
{
    /// <summary>
    /// Reorganizes the indexes of the application database's tables.
    /// </summary>
    public class IndexMaintenanceAgent : SystemJobAgent
    {
        public override SystemJobTypeEnum JobType
        {
            get { return SystemJobTypeEnum.IndexMaintenance; }
        }

        public override void Run()
        {
            // sp_MSforeachtable runs the statement once per user table, putting each table's name
            // where ? stands.
            DatabaseManagerBase.ExecuteCommand(3600, "EXEC sp_MSforeachtable 'ALTER INDEX ALL ON ? REORGANIZE'",
                sqlManager => sqlManager.Create().ExecuteNonQuery());
        }
    }
}
