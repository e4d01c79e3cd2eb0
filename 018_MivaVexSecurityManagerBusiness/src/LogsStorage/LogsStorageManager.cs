/*
 * Keeps one process-wide logs storage manager in a static field. Init builds a field descriptor
 * for every configured audit property and creates a Lucene-backed manager, releasing any previous
 * manager first. The writer and searcher accessors throw until Init has run.
 * LuceneLogsStorageSettingsProvider turns the stored audit-log retention policy into a retention
 * flag and a day count, with 365 days when retention is off.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Audit.Model;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.LogsStorage;
using MivaVex.SecurityManager.LogsStorage.Fields;
using MivaVex.SecurityManager.LogsStorage.Lucene303Impl;
using MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Fields;
namespace MivaVex.SecurityManager.Business.LogsStorage
{
    public static class LogsStorageManager
    {
        /// <summary>
        /// Replaced by each Init call; every accessor reads through this field.
        /// </summary>
        private static ILogsStorageManager _storageManager;
        /// <summary>
        /// Identity mapper that returns each property value unchanged; used when a caller passes no
        /// mapper.
        /// </summary>
        private static readonly Func<string, object, object> _defaultValueMapper = (string propertyName, object propertyValue) => propertyValue;
        public static void InitStorageManager(string indexLocation = null)
        {
            // Each configured property becomes a descriptor carrying its name, field type, store
            // flag and index behaviour.
            IDictionary<string, ManagementConfigurationPropSettings> auditManagementConfiguration = Audit.ManagementConfigurationCache.Instance.PropertyConfigurationDictionary;
            var indexFieldDescriptors = new HashSet<IIndexFieldDescriptor>();
            foreach (var propConfigSetting in auditManagementConfiguration)
            {
                indexFieldDescriptors.Add(
                    new LuceneIndexFieldDescriptor(
                        propConfigSetting.Value.Name,
                        propConfigSetting.Value.GetFieldType(),
                        propConfigSetting.Value.Store,
                        propConfigSetting.Value.GetIndexBehaviour()));
            }
            // Only a null location falls back to the stored option, so an empty string passes
            // through unchanged.
            InitStorageManager(
                indexLocation ?? Data.OptionsRepositoryObsolete.GetOption_String(OptionIDEnum.AuditIndexLocation, false),
                indexFieldDescriptors);

        }

        public static void InitStorageManager(string indexLocation, HashSet<IIndexFieldDescriptor> indexFieldDescriptors)
        {
            // Releases the old manager's resources before it is replaced, so the previous index is
            // not left holding them.
            _storageManager?.ReleaseResources();
            // The searcher factory calls back into this class with the default mapper.
            _storageManager = new LuceneLogsStorageManager(
                indexLocation,
                indexFieldDescriptors,
                Audit.ManagementConfigurationCache.Instance.DetailsPlaceholderParameters,
                () => GetIndexSearcherInstance(),
                new LuceneLogsStorageSettingsProvider());
        }
        public static IIndexWriter GetIndexWriterInstance()
        {
            checkIfStorageManagerInitialized();
            return _storageManager.GetIndexWriterInstance();
        }
        /// <summary>
        /// Guards the accessors, because they would otherwise dereference a null field before Init.
        /// </summary>
        private static void checkIfStorageManagerInitialized()
        {
            if (_storageManager == null)
            {
                throw new Exception("Logs storage manager is not initialized.");
            }
        }
        public static IIndexSearcher GetIndexSearcherInstance(Func<string, object, object> valueMapper = null)
        {
            checkIfStorageManagerInitialized();
            return _storageManager.GetIndexSearcherInstance(valueMapper ?? _defaultValueMapper);
        }
        /// <summary>
        /// The field stays set after the release, so the accessors still pass the initialization
        /// check.
        /// </summary>
        public static void ReleaseResources()
        {
            _storageManager?.ReleaseResources();
        }
    }
    public class LuceneLogsStorageSettingsProvider : ILuceneLogsStorageSettingsProvider
    {
        /// <summary>
        /// Reads the retention option again on every call.
        /// </summary>
        public int GetDaysToKeepInIndex()
        {
            var dataRetentionConfiguration = Data.OptionsRepositoryObsolete.GetOption<Base.DataRetention.AlertableDataRetentionPolicy>(OptionIDEnum.AuditLogDataRetentionConfiguration, false);
	        return GetDaysToKeepInIndex(dataRetentionConfiguration);
        }

		public int GetDaysToKeepInIndex(Base.DataRetention.AlertableDataRetentionPolicy configuration)
		{
			// When retention is off, the index keeps 365 days.
			if (!IsDataRetentionEnabled(configuration))
			{
				return 365;
			}

			// Rounds up the days between now and the policy's age threshold: a threshold 30.2 days
			// back gives 31.
			var daysToKeep = (int)Math.Ceiling((DateTime.UtcNow - configuration.GetDataAgeThreshold()).TotalDays);
			return daysToKeep;
		}

		public bool IsDataRetentionEnabled()
        {
	        var dataRetentionConfiguration = Data.OptionsRepositoryObsolete.GetOption<Base.DataRetention.AlertableDataRetentionPolicy>(OptionIDEnum.AuditLogDataRetentionConfiguration, false);
	        return IsDataRetentionEnabled(dataRetentionConfiguration);
        }

        public bool IsDataRetentionEnabled(Base.DataRetention.AlertableDataRetentionPolicy configuration)
        {
	       // Retention counts as enabled only for a non-null, active and valid policy.
	       return configuration is not null && configuration.IsActive && configuration.IsValid();
        }

        public (bool IsDataRetentionEnabled, int DaysToKeepInIndex) GetSettings()
        {
	        var dataRetentionConfiguration = Data.OptionsRepositoryObsolete.GetOption<Base.DataRetention.AlertableDataRetentionPolicy>(OptionIDEnum.AuditLogDataRetentionConfiguration, false);
	        return GetSettings(dataRetentionConfiguration);
        }

        /// <summary>
        /// Both values come from the same policy object, so the overload without parameters reads
        /// the option once and returns a consistent pair.
        /// </summary>
        public (bool IsDataRetentionEnabled, int DaysToKeepInIndex) GetSettings(Base.DataRetention.AlertableDataRetentionPolicy configuration)
        {
            var isDataRetentionEnabled = IsDataRetentionEnabled(configuration);
		    var daysToKeepInIndex = GetDaysToKeepInIndex(configuration);
		    return (isDataRetentionEnabled, daysToKeepInIndex);
		}
    }
}
