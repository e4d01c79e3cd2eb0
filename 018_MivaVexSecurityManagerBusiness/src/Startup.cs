using MivaVex.SecurityManager.Business.LogsStorage;
using MivaVex.SecurityManager.DataLayer.Dapper;

namespace MivaVex.SecurityManager.Business
{
    /// <summary>
    /// The business layer's start, run by the web application once the database is configured:
    /// has Dapper write and read dates as UTC, and opens the audit log index that
    /// LogsStorageManager.ReleaseResources closes at the end.
    /// </summary>
    public class Startup
    {
        public void Setup()
        {
            DapperUtils.InstallDateTimeMappers();
            LogsStorageManager.InitStorageManager();
        }
    }
}
