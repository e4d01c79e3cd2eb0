/*
 * Purges expired content-URI database records, then deletes export-folder files older than one day
 * measured from UTC now. Each step catches and logs its own exception and returns a success flag,
 * so a database failure does not stop the file cleanup; Execute ignores both flags.
 */
using System;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Business.Data;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class AuditLogDataRetentionJob : IJob
    {

        private readonly IFileStorageRepository _fileStorageRepository;
        /// <summary>
        /// Age cutoff in days: a run at 10:00 UTC removes exports older than 10:00 UTC the previous
        /// day.
        /// </summary>
        private readonly int REPORT_FILE_DATA_RETENTION_DAYS_NOT_TO_DELETE = 1;

        public AuditLogDataRetentionJob(IFileStorageRepository fileStorageRepository)
        {
            _fileStorageRepository = fileStorageRepository;
        }




        public void Execute()
        {
            bool isDeletionSucceed = deleteDbRows();
            bool isFileDeletionSucceed = deleteFiles(DateTime.UtcNow.AddDays(-REPORT_FILE_DATA_RETENTION_DAYS_NOT_TO_DELETE));
        }


        private bool deleteFiles(DateTime reportRetentionDate)
        {
            try
            {
                // Blocks on the asynchronous delete so the synchronous Execute returns only after
                // deletion completes or throws.
                _fileStorageRepository.DeleteFilesOlderThan(AppConstants.ExportFolderName, reportRetentionDate).GetAwaiter().GetResult();
                return true;
            }
            catch (Exception exc)
            {
                LogManager.WriteException(exc, $"Exception while deleting exports older than 1 day");
                return false;
            }
        }

        private bool deleteDbRows()
        {
            try
            {
                ContentUriRepository.DeleteExpiredRecords();
                return true;
            }
            catch (Exception exc)
            {
                LogManager.WriteException(exc, "");
                return false;
            }
        }
    }
}
