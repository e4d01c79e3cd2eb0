/*
 * Declares how callers get index data-retention settings: whether retention is on and how many
 * days to keep. Each comes from current settings or a given policy, singly or together as one
 * tuple.
 */
using MivaVex.SecurityManager.Base.DataRetention;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl
{
    public interface ILuceneLogsStorageSettingsProvider
    {
        int GetDaysToKeepInIndex();

        int GetDaysToKeepInIndex(AlertableDataRetentionPolicy configuration);

        bool IsDataRetentionEnabled();

        bool IsDataRetentionEnabled(AlertableDataRetentionPolicy configuration);

        (bool IsDataRetentionEnabled, int DaysToKeepInIndex) GetSettings();

        (bool IsDataRetentionEnabled, int DaysToKeepInIndex) GetSettings(AlertableDataRetentionPolicy configuration);
    }
}
