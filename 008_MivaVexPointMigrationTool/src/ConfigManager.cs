/*
 * Loads migrationConfig.json from the application data folder into a ConfigDTO, reading dates as
 * UTC. It rejects the file unless Endpoint, Key and an existing AuditIndexLocation are set and the
 * numeric limits are positive.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Business;
using System;
using System.IO;

namespace MivaVex.Point.MigrationTool
{
    class ConfigManager
    {
        private readonly string _configFileLocation = Path.Combine(AppProperties.ApplicationDataFolder, "migrationConfig.json");

        public ConfigDTO GetConfiguration()
        {
            if (!File.Exists(_configFileLocation))
            {
                throw new FileNotFoundException($"Cannot find the file on location: {_configFileLocation}. Please ensure that the path is correct and/or the file exists.");
            }

            string fileLines = File.ReadAllText(_configFileLocation);

            ConfigDTO result = JsonConvert.DeserializeObject<ConfigDTO>(fileLines, new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Utc });

            if (string.IsNullOrEmpty(result.Endpoint))
                throw new ArgumentException("Invalid json configuration. Make sure that all parameters are entered. (Endpoint missing)");

            if (string.IsNullOrEmpty(result.Key))
                throw new ArgumentException("Invalid json configuration. Make sure that all parameters are entered. (Key missing)");

            if (string.IsNullOrEmpty(result.AuditIndexLocation))
                throw new ArgumentException("Invalid json configuration. Make sure that all parameters are entered. (AuditIndexLocation missing)");

            if (!Directory.Exists(result.AuditIndexLocation))
                throw new ArgumentException("Invalid json configuration. AuditIndexLocation points to invalid folder.");

            // Retention may be omitted, but when present it must be 1 or more. The checks run in
            // order, so only the first problem is reported.
            if (result.AuditRetentionInDays != null)
                if (result.AuditRetentionInDays.Value < 1)
                    throw new ArithmeticException("Invalid json configuration. AuditLogRetentionInDays must be a positive integer.");

            // A value absent from the JSON keeps the initializer default of 5, so only an explicit
            // 0 or negative value fails here. DatabaseId and Throughput are not checked.
            if (result.MaxRetriesOnHardFailure < 1)
                throw new ArithmeticException("Invalid json configuration. MaxRetriesOnHardFailure must be a positive integer.");

            return result;
        }
    }
}
