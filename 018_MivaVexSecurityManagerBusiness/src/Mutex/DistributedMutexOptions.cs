using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.SaaSComponents;

namespace MivaVex.SecurityManager.Business.Mutex
{
    /// <summary>
    /// Where the distributed locks live: blobs of a container in the installation's storage
    /// account, one blob a lock key.
    /// </summary>
    public class DistributedMutexOptions
    {
        private static DistributedMutexOptions _instance;

        public string ConnectionString { get; set; }
        public string ContainerName { get; set; }

        /// <summary>
        /// The secret is read from the key vault only on the first call; later calls return the
        /// cached instance.
        /// </summary>
        public static DistributedMutexOptions GetInstance(IAzureKeyVaultManager keyVaultManager)
        {
            if (_instance == null)
            {
                _instance = new DistributedMutexOptions()
                {
                    ConnectionString = keyVaultManager.GetSecretValue(AppConstants.AzureFileStorageConnectionStringKeyName),
                    ContainerName = "distributed-mutex"
                };
            }

            return _instance;
        }
    }
}
