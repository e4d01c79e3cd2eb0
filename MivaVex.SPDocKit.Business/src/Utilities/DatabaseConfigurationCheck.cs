/*
 * Answers IDatabaseConfigCheck by returning AppProperties.DatabaseConfigured as it stands at each
 * call.
 */
using MivaVex.SPCommon;

namespace MivaVex.SPDocKit.Business.Utilities
{
    public class DatabaseConfigurationCheck : IDatabaseConfigCheck
    {
        public bool IsDatabaseConfigured()
        {
            return AppProperties.DatabaseConfigured;
        }
    }
}
