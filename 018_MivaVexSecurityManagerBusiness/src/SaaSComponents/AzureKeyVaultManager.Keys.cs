using Azure.Security.KeyVault.Keys;
using MivaVex.SecurityManager.Base.Utilities;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.SaaSComponents
{
    public partial class AzureKeyVaultManager
    {
        /// <summary>
        /// The key of that name, or null when the vault holds none, so that the caller creates it.
        /// </summary>
        private async Task<KeyVaultKey> getKey(string keyName)
        {
            try
            {
                return (await getDefaultKeyClient().GetKeyAsync(keyName)).Value;
            }
            catch (Azure.RequestFailedException rfExc) when (rfExc.Status == 404)
            {
                LogManager.WriteInformation(rfExc, $"No key with name: {keyName} found in Key Vault.");
                return null;
            }
        }
    }
}
