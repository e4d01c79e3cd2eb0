/*
 * Runs the ReorganizeIndexes stored procedure on the connection from
 * SqlUtilities.PointSqlConnection, with a timeout three times the global SQL command timeout
 * option.
 */
using System;
using System.Data;
using Dapper;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class IndexReorganizationJob : IJob
    {
        #region Fields

        private readonly IGlobalOptionsService _globalOptionsService;

        #endregion

        #region Ctors

        public IndexReorganizationJob(IGlobalOptionsService globalOptionsService)
        {
            _globalOptionsService = globalOptionsService;
        }

        #endregion

        #region Public methods

        public void Execute()
        {
            try
            {
                //custom TimeOut that depends on the Global.SqlCommandTimeout value
                int customTimeOutForLongOperation = _globalOptionsService.GetOption_Integer(Enums.OptionIDEnum.SqlCommandTimeout).GetAwaiter().GetResult() * 3;

                using (var sqlCon = SqlUtilities.PointSqlConnection())
                {
                    SqlUtilities.OpenWithRetry(sqlCon);

                    // Dapper's commandTimeout is in seconds, so an option value of 30 gives 90
                    // seconds; no parameters or transaction are passed.
                    sqlCon.Execute("[dbo].[ReorganizeIndexes]", null, null, customTimeOutForLongOperation, CommandType.StoredProcedure);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failed reorganization does not throw out of
                // Execute.
                LogManager.WriteException(ex);
            }
        }

        #endregion
    }
}
