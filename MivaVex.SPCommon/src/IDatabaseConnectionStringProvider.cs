/*
 * Supplies the string that DatabaseConnectionStringProviderContainer.ConnectionString returns,
 * asked again on each read.
 */
namespace MivaVex.SPCommon
{
    public interface IDatabaseConnectionStringProvider
    {
        string GetConnectionString();
    }
}
