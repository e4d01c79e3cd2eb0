/*
 * Builds one shared set of Azure file storage settings on first request, taking the connection
 * string from the key vault and the share name from a constant.
 */
using Microsoft.Extensions.Options;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.SaaSComponents;

namespace MivaVex.SecurityManager.Repository.AzureStorageInfrastructure
{
	public class AzureStorageOptions
	{
		private static AzureStorageOptions _instance;

		public string ConnectionString { get; set; }
		public string ShareName { get; set; }

		/// <summary>
		/// Only the first call reads the vault; later calls return the cached object and ignore the
		/// manager passed in.
		/// </summary>
		public static AzureStorageOptions GetInstance(IAzureKeyVaultManager keyVaultManager)
		{
			if (_instance == null)
			{
				_instance = new AzureStorageOptions()
				{
					ConnectionString = keyVaultManager.GetSecretValue(AppConstants.AzureFileStorageConnectionStringKeyName),
					ShareName = AppConstants.AzureFileStorageShareName
				};
			}

			return _instance;
		}

	}
}
