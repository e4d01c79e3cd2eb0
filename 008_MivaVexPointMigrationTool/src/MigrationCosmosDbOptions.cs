/*
 * Carries the Cosmos DB retry limit for hard failures, defaulting to five.
 */
namespace MivaVex.Point.MigrationTool
{
    class MigrationCosmosDbOptions
    {
        public const int MaxRetriesOnHardFailureDefault = 5;

        public int MaxRetriesOnHardFailure { get; set; } = MaxRetriesOnHardFailureDefault;
    }
}
