/*
 * Console entry point with two operations: unprotecting deviceId.txt into a plain-text copy, or
 * migrating audit data from the Lucene index into Cosmos DB. The migration loads configuration,
 * registers Cosmos option factories in the shared Unity container, initialises the database and
 * bulk client, then walks the configured days one at a time. Each day goes to an
 * IIndexMigrationManager, and its SingleDayMigrationResult is handed to MigrationLogger. Any
 * exception ends the run with the error printed, and the console waits for input before closing.
 */
using MivaVex.SecurityManager.Base.Audit.Model;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.LogsStorage;
using MivaVex.SecurityManager.Business.Security;
using MivaVex.SecurityManager.Repository.CosmosDbInfrastructure;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Options;
using Unity;

namespace MivaVex.Point.MigrationTool
{
    static class Program
    {
        static void Main(string[] args)
        {
            try
            {
                Console.WriteLine("Select operation you would like to perform:");
                Console.WriteLine("Enter 1 to decrypt deviceId.txt");
                Console.WriteLine("Enter 2 to start Lucene index migration");

                var readKey = Console.ReadKey();
                Console.WriteLine();
                // Only the character '1' selects decryption; any other key, including Enter,
                // starts the migration.
                if (readKey.KeyChar == '1')
                {
                    decryptDeviceId();
                } else
                {
                    migrateLuceneIndexToCosmosDB();

                }

            }
            catch (Exception e)
            {
                // Errors from either operation land here, so the tool prints them instead of
                // crashing, and the finally block still pauses.
                Console.WriteLine("The tool encountered a problem and had to end immediately!");
                Console.WriteLine();
                Console.WriteLine(e);
                Console.WriteLine();
            }
            finally
            {
                Console.WriteLine("Press any key to exit the tool...");
                Console.Read();
            }
        }

        private static void decryptDeviceId()
        {
            var mivavexDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "MivaVex", "Point");

            var deviceIdfile = Path.Combine(mivavexDir,"deviceId.txt");
            
            var protectedData = new ProtectData(DataProtectionScopeEnum.LocalMachine);
            
            if (!File.Exists(deviceIdfile))
            {
                Console.WriteLine("deviceId.txt file not found!");
                return;
            }
            
            // The whole file text is passed to Unprotect, and the result is written beside the
            // original as deviceId-decrypted.txt, replacing any earlier copy.
            var deviceIdDecrypted = protectedData.Unprotect(File.ReadAllText(deviceIdfile));
            
            File.WriteAllText(Path.Combine(mivavexDir,"deviceId-decrypted.txt"),deviceIdDecrypted);
            
            Console.WriteLine("deviceID.txt decrypted and saved in file deviceId-decrypted.txt");
        }
        
        private static void migrateLuceneIndexToCosmosDB()
        {
            var configManager = new ConfigManager();
            ConfigDTO config = configManager.GetConfiguration();
            var container = UnityConfig.Container;

            // Storage is initialised from the configured audit index location before any service
            // is resolved from the container.
            LogsStorageManager.InitStorageManager(config.AuditIndexLocation);

            //Registering instantiated classes into container due to constructor options needed to connect to CosmosDB
            container.RegisterFactory<IOptions<CosmosDbOptions>>(o =>
            {
                // The lambda captures config, so resolving these options yields the values loaded
                // above.
                return Options.Create(new CosmosDbOptions
                {
                    DatabaseId = config.DatabaseId,
                    Endpoint = config.Endpoint,
                    Key = config.Key,
                    Throughput = config.Throughput,
                    AuditLogRetentionInDays = config.AuditRetentionInDays,
                });
            });

            container.RegisterFactory<IOptions<MigrationCosmosDbOptions>>(o =>
            {
                return Options.Create(
                    new MigrationCosmosDbOptions
                    {
                        MaxRetriesOnHardFailure = config.MaxRetriesOnHardFailure,
                    });
            });

            // Property definitions from the management cache are what the Cosmos DB initializer
            // receives.
            var managementProperties = ManagementConfigurationCache.Instance.PropertyConfigurationNewDictionary.Values.ToList();

            Console.WriteLine("Starting CosmosDB initialization " + DateTime.Now.ToLongTimeString());
            // Blocks on the async Init so the day loop only starts after it has completed.
            container.Resolve<ICosmosDbInitializer>().Init(managementProperties).GetAwaiter().GetResult();
            container.Resolve<IMigrationCosmosClient>().InitializeExecutor();
            Console.WriteLine("Finished CosmosDB initialization "  + DateTime.Now.ToLongTimeString());

            // One reader and one logger are shared by every day migrated in this run.
            var luceneSearcher = new LuceneReader(container.Resolve<AuditService>());
            var migrationLogger = new MigrationLogger();

            var stopwatch = new Stopwatch();

            stopwatch.Start();

            // An explicit date list wins over the range; a null list makes the comparison false,
            // so the range is used.
            if (config.SpecificDatesToMigrate?.Count > 0)
            {
                foreach (DateTime dayToMigrate in config.SpecificDatesToMigrate)
                {
                    migrateSingleDay(container, config, dayToMigrate, luceneSearcher, migrationLogger);
                }
            }
            else
            {
                // The loop walks backwards from the start date to the end date, both included:
                // start on day 10 and end on day 8 migrates 10, 9, then 8. A start earlier than
                // the end migrates nothing.
                var (startDateInclusive, endDateInclusive) = config.GetMigrationDates();

                for (DateTime dayToMigrate = startDateInclusive;
                    dayToMigrate >= endDateInclusive;
                    dayToMigrate = dayToMigrate.AddDays(-1))
                {
                    migrateSingleDay(container, config, dayToMigrate, luceneSearcher, migrationLogger);
                }
            }

             // Elapsed time uses the constant format, such as 01:02:03.4500000.
             Console.WriteLine("Finished Migration: " + stopwatch.Elapsed.ToString("c"));
        }

        /// <summary>
        /// Resolves a manager from the container on each call, blocks until that day's migration
        /// completes, then logs its CSV data and failure sample.
        /// </summary>
        private static void migrateSingleDay(
            IUnityContainer container, 
            ConfigDTO config, 
            DateTime dayToMigrate, 
            LuceneReader luceneSearcher, 
            MigrationLogger migrationLogger)
        {
            SingleDayMigrationResult result =
                container.Resolve<IIndexMigrationManager>()
                    .MigrateSingleDay(config.TenantGuid, dayToMigrate, luceneSearcher)
                    .GetAwaiter()
                    .GetResult();
                
            migrationLogger.WriteCsvData(result.CsvData);
            // Called for every day, even when the result carries an empty sample and a null
            // exception.
            migrationLogger.WriteFailureDetails(dayToMigrate, result.FailingDocumentsExceptionSample, result.FailingDocumentsSample);
        }
        
    }


    /// <summary>
    /// Outcome of one day's migration: the CSV data plus, when documents failed, a sample of them
    /// and one exception. The single-argument constructor leaves the sample empty and the exception
    /// null.
    /// </summary>
    class SingleDayMigrationResult
    {
        public IndexMigrationCsvData CsvData { get; }
        
        public List<string> FailingDocumentsSample { get; }
        
        public Exception FailingDocumentsExceptionSample { get; }

        public SingleDayMigrationResult(IndexMigrationCsvData csvData)
        {
            CsvData = csvData;
            FailingDocumentsSample = new List<string>();
        }

        public SingleDayMigrationResult(IndexMigrationCsvData csvData, List<string> failingDocumentsSample, Exception failingDocumentsExceptionSample)
        {
            this.CsvData = csvData;
            this.FailingDocumentsSample = failingDocumentsSample;
            this.FailingDocumentsExceptionSample = failingDocumentsExceptionSample;
        }

    }

} 
