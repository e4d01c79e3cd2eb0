/*
 * Lists the Azure clouds an authentication context can target; Production is the default value.
 */
namespace MivaVex.SecurityManager.SPO
{
    public enum AzureCloudEnvironment
    {
        Production,
        PPE,
        China,
        Germany,
        USGovernment
    }
}
