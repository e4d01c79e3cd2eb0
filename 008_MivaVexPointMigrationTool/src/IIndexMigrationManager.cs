/*
 * Contract for migrating one tenant's audit data for a single day, read through a LuceneReader.
 */
using System;
using System.Threading.Tasks;

namespace MivaVex.Point.MigrationTool
{
    internal interface IIndexMigrationManager
    {
        Task<SingleDayMigrationResult> MigrateSingleDay(Guid tenantGuid, DateTime dayToMigrate, 
            LuceneReader luceneSearcher);
    }
}
