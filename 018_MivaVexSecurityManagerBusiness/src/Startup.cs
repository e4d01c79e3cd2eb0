using MivaVex.SecurityManager.Business.LogsStorage;

namespace MivaVex.SecurityManager.Business
{
    /// <summary>
    /// The business layer's start, run by the web application once the database is configured:
    /// opens the audit log index that LogsStorageManager.ReleaseResources closes at the end.
    /// </summary>
    public class Startup
    {
        public void Setup()
        {
            LogsStorageManager.InitStorageManager();
        }
    }
}
