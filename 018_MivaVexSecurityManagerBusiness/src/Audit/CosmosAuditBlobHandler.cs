/*
 * Reads a JSON array of audit log entries from a reader and prepares each entry for storage. For
 * each entry it fills in a missing Id, normalizes the operation and user fields, lowercases the
 * first letter of each AdditionalData key, stamps the batch guid, and fills group name and id for
 * Azure Active Directory records. It then decides whether the entry is ignored and adds the entry
 * to per-operation counters in the supplied blob result. The duplicate check uses one set of seen
 * ids that lives as long as the instance, so repeated calls on the same handler also drop ids that
 * an earlier call has already seen. Static helpers write either the raw stream or the serialized
 * entries to a .json file, creating the directory first.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Audit.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using AuditRecordTypeEnum = MivaVex.SecurityManager.Business.Audit.Enum.MasterDetailEnums.AuditRecordTypeEnum;

namespace MivaVex.SecurityManager.Business.Audit
{
    public class CosmosAuditBlobHandler
    {
        #region Private Properties
        /// <summary>
        /// Incremented under the lock in isDuplicateEntry each time an id is seen again, so it
        /// totals repeats across all calls on this instance.
        /// </summary>
        public int TotalDuplicates = 0;

        private readonly object _entryIdsLock = new object();
        /// <summary>
        /// Ids already seen by this instance; only ever grows, and all access goes through
        /// _entryIdsLock.
        /// </summary>
        private readonly HashSet<Guid> _entryIds = new HashSet<Guid>();
        private readonly Guid _auditBatchGuid;
        /// <summary>
        /// When true, entries whose operation is missing from the operation configuration, or is
        /// configured with Collect off, are marked ignored.
        /// </summary>
        private readonly bool _filterOperations;

        #endregion

        #region Constructors

        public CosmosAuditBlobHandler(Guid auditBatchGuid, bool filterOperations = true)
        {
            _auditBatchGuid = auditBatchGuid;
            _filterOperations = filterOperations;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Steps run in a fixed order per entry: the Id must exist before the duplicate check,
        /// normalization and key lowering must precede isEntryIgnored (which matches on trimmed
        /// Operation and the lowered "sourceFileName" key), and stats must come last because they
        /// read IsEntryIgnoredByPoint.
        /// </summary>
        public List<CosmosAuditLogEntry> GetEntriesFromReader(JsonTextReader reader, AuditBlobEventResult blobResult)
        {
            JsonSerializer serializer = new JsonSerializer
            {
                DateParseHandling = DateParseHandling.DateTime,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                NullValueHandling = NullValueHandling.Ignore
            };

            // Date strings that carry no offset are read as UTC rather than local time.
            serializer.Converters.Add(new IsoDateTimeConverter() { DateTimeStyles = DateTimeStyles.AssumeUniversal });

            List<CosmosAuditLogEntry> auditLogEntries = serializer.Deserialize<List<CosmosAuditLogEntry>>(reader);

            auditLogEntries.ForEach(x =>
            {
                // Without this, every entry lacking an id would share Guid.Empty and all but the
                // first would be dropped as duplicates; a fresh guid is never a duplicate.
                x.Id = x.Id == Guid.Empty ? Guid.NewGuid() : x.Id;

                //Normalize Properties:
                normalizeProperties(x);

                //Transform AdditionalData KeyValues
                x.AdditionalData = x?.AdditionalData?.ToDictionary(
                                    y => StringExtensions.FirstLetterToLowerInvariant(y.Key),
                                    y => y.Value);

                x.AuditBatchId = _auditBatchGuid;

                performEventTransformation(x);
                x.IsEntryIgnoredByPoint = isEntryIgnored(x);

                collectBlobStats(x, blobResult);
            });

            return auditLogEntries;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The first sighting of an id records it and returns false; each later sighting bumps
        /// TotalDuplicates and returns true. The lock keeps the check and the add atomic if calls
        /// run concurrently.
        /// </summary>
        private bool isDuplicateEntry(Guid entryId)
        {
            lock (_entryIdsLock)
            {
                if (_entryIds.Contains(entryId))
                {
                    TotalDuplicates++;
                    return true;
                }
                else
                {
                    _entryIds.Add(entryId);
                    return false;
                }
            }
        }

        /// <summary>
        /// Example: "UserLoggedIn." becomes "UserLoggedIn", with normalized form "userloggedin".
        /// Only one trailing dot is removed, and it is removed before trimming, so "Op. " ends up
        /// as "Op.".
        /// </summary>
        private void normalizeProperties(CosmosAuditLogEntry entry)
        {
            if (entry.Operation != null && entry.Operation.EndsWith("."))
            {
                entry.Operation = entry.Operation.Substring(0, entry.Operation.Length - 1);
            }

            entry.Operation = entry.Operation?.Trim();
            entry.OperationNormalized = entry.Operation?.ToLower();
            entry.UserIdNormalized = entry.UserId?.ToLower();

            string targetUsername = extractTargetUsername(entry);
            // Only values containing "@" are kept as the normalized target; group names or plain
            // object ids without "@" become null.
            entry.TargetUserIdNormalized = targetUsername?.Contains("@") == true ? targetUsername : null;
        }
        /// <summary>
        /// Prefers AdditionalData "TargetUserOrGroupName", then the first UPN in "Members", then
        /// ObjectId, all lowercased. Any exception, such as a value that cannot convert or a null
        /// UPN, is logged and yields null.
        /// </summary>
        private string extractTargetUsername(CosmosAuditLogEntry entry)
        {
            try
            {
                if (entry.AdditionalData?.ContainsKey("TargetUserOrGroupName") == true)
                {
                    return (entry.AdditionalData["TargetUserOrGroupName"]).ToString().ToLower();
                }
                else if (entry.AdditionalData?.ContainsKey("Members") == true)
                {
                    // An empty Members array makes FirstOrDefault return null, so the result is
                    // null.
                    return (entry.AdditionalData["Members"]).ToObject<AuditMembersField[]>().FirstOrDefault()?.UPN.ToLower();
                }
                else if (!string.IsNullOrEmpty(entry.ObjectId))
                {
                    return entry.ObjectId.ToLower();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, $"Error while extracting Target Username. Event id: {entry.Id}, operation: {entry.Operation}", forceOperationLog: false);
                return null;
            }
        }
        /// <summary>
        /// Only acts on Azure Active Directory records. It looks first at ExtendedProperties
        /// "targetName" and "targetObjectId" and returns once both are found. Otherwise it scans
        /// ModifiedProperties for "Group.DisplayName" and "Group.ObjectID", and a later match
        /// overwrites an earlier one until both have been set.
        /// </summary>
        private void performEventTransformation(CosmosAuditLogEntry entry)
        {
            if (entry.RecordType == (int)AuditRecordTypeEnum.AzureActiveDirectory)
            {
                bool hasGroupDisplayname = false;
                bool hasGroupId = false;

                //Check ExtendedProperties
                var nameProperty = entry.ExtendedProperties?.FirstOrDefault(ep => string.Compare(ep.Name, "targetName", StringComparison.OrdinalIgnoreCase) == 0);
                if (!string.IsNullOrEmpty(nameProperty?.Value))
                {
                    entry.GroupDisplayName = nameProperty.Value;
                    hasGroupDisplayname = true;
                }

                var idProperty = entry.ExtendedProperties?.FirstOrDefault(ep => string.Compare(ep.Name, "targetObjectId", StringComparison.OrdinalIgnoreCase) == 0);
                // Only a value that parses as a guid sets GroupID; anything else leaves it
                // unchanged.
                if (!string.IsNullOrEmpty(idProperty?.Value) && Guid.TryParse(idProperty.Value, out Guid teamGuid))
                {
                    entry.GroupID = teamGuid;
                    hasGroupId = true;
                }

                if (hasGroupDisplayname && hasGroupId)
                {
                    return;
                }

                //Check ModifiedProperties and those who have KV pairs
                List<JObject> modifiedProperties = entry.ModifiedProperties?.Cast<JObject>().ToList();
                if (modifiedProperties == null || modifiedProperties.Count == 0)
                {
                    return;
                }

                foreach (var jObj in modifiedProperties)
                {
                    string propValue;
                    if (jObj.TryGetValue("Name", StringComparison.OrdinalIgnoreCase, out JToken jt))
                    {
                        if (string.Compare(jt.ToString(), "Group.DisplayName", StringComparison.OrdinalIgnoreCase) == 0
                            && tryGetModifiedProperty(jObj, out propValue))
                        {
                            entry.GroupDisplayName = propValue;
                            hasGroupDisplayname = true;
                        }

                        if (string.Compare(jt.ToString(), "Group.ObjectID", StringComparison.OrdinalIgnoreCase) == 0
                            && tryGetModifiedProperty(jObj, out propValue) 
                            && Guid.TryParse(propValue, out Guid tGuid))
                        {
                            entry.GroupID = tGuid;
                            hasGroupId = true;
                        }
                    }

                    if (hasGroupDisplayname && hasGroupId)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// NewValue wins over OldValue. For example, NewValue "" with OldValue "Sales" yields
        /// "Sales", and both missing or empty returns false.
        /// </summary>
        private bool tryGetModifiedProperty(JObject jObject, out string value)
        {
            value = null;
            bool newValuePresent = tryGetSingleModifiedPropertyValue(jObject, "NewValue", out string newValue);
            bool oldValuePresent = tryGetSingleModifiedPropertyValue(jObject, "OldValue", out string oldValue);

            if (!newValuePresent && !oldValuePresent)
            {
                return false;
            }

            value = newValuePresent ? newValue : oldValue;
            return true;
        }

        /// <summary>
        /// The property name matches case-insensitively, and an empty string counts as not present.
        /// </summary>
        private bool tryGetSingleModifiedPropertyValue(JObject jObject, string propertyName, out string value)
        {
            value = null;
            bool getValueResult = jObject.TryGetValue(propertyName, StringComparison.OrdinalIgnoreCase, out JToken obj);
            string strValue = obj?.ToString();
            bool isValueDefined = getValueResult && !string.IsNullOrEmpty(strValue);
            if (isValueDefined)
            {
                value = strValue;
            }

            return isValueDefined;
        }

        /// <summary>
        /// The duplicate check runs first, so every id is recorded even when a later rule ignores
        /// the entry.
        /// </summary>
        private bool isEntryIgnored(CosmosAuditLogEntry en)
        {
            //Don't store duplicates
            if (isDuplicateEntry(en.Id))
            {
                return true;
            }

            //Remove entries without operation
            if (string.IsNullOrEmpty(en.Operation))
            {
                return true;
            }

            if (_filterOperations)
            {
                //Remove documented, not configured operations:
                if (!ManagementConfigurationCache.Instance.OperationConfigurationDictionary.ContainsKey(en.Operation) ||
                    !ManagementConfigurationCache.Instance.OperationConfigurationDictionary[en.Operation].Collect)
                {
                    return true;
                }
            }

            //Remove iccesses from teams' sitepages:
            if (string.Equals(en.Operation, "FileAccessed", StringComparison.InvariantCultureIgnoreCase) && //Mark only fileaccessed
                string.Equals(en.UserAgent, "Teams", StringComparison.InvariantCultureIgnoreCase) && //Only for Teams usage
                en.AdditionalData != null && en.AdditionalData.ContainsKey("sourceFileName") &&
                string.Equals(en.AdditionalData["sourceFileName"].ToString(), "AllItems.aspx", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            // Site icons, _SThumb/_MThumb thumbnails and theme files are ignored whatever the
            // operation.
            if (en.AdditionalData != null && en.AdditionalData.ContainsKey("sourceFileName"))
            {
                string objectId = en.AdditionalData["sourceFileName"].ToString();
                if (string.Equals(objectId, "__siteIcon__.jpg", StringComparison.InvariantCultureIgnoreCase) ||
                    string.Equals(objectId, "__siteIcon__.png", StringComparison.InvariantCultureIgnoreCase) ||
                    objectId.EndsWith("_SThumb.jpg", StringComparison.InvariantCultureIgnoreCase) ||
                    objectId.EndsWith("_MThumb.jpg", StringComparison.InvariantCultureIgnoreCase) ||
                    objectId.Equals("theme.spcolor", StringComparison.InvariantCultureIgnoreCase) ||
                    objectId.Equals("theme.sptheme", StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Entries without an operation are not counted. HandledEvents counts every entry, ignored
        /// ones included, while IgnoredEvents counts only ignored ones.
        /// </summary>
        private void collectBlobStats(CosmosAuditLogEntry auditEntry, AuditBlobEventResult blobResult)
        {
            if (string.IsNullOrEmpty(auditEntry.Operation))
            {
                return;
            }

            // This is false for ignored entries, so an ignored entry is always recorded as
            // documented, as is any operation present in the hidden configuration.
            bool isUndocumentedOperation = !auditEntry.IsEntryIgnoredByPoint && !ManagementConfigurationCache.Instance.HiddenOperationConfigurationDictionary.ContainsKey(auditEntry.Operation);

            if (blobResult.HandledEvents.ContainsKey(auditEntry.Operation))
            {
                blobResult.HandledEvents[auditEntry.Operation].Count++;
            }
            else
            {
                // The first entry seen for an operation fixes its RecordType and IsDocumented;
                // later entries only raise Count.
                blobResult.HandledEvents[auditEntry.Operation] = new AuditOperationStats()
                {
                    Operation = auditEntry.Operation,
                    RecordType = auditEntry.RecordType,
                    Count = 1,
                    IsDocumented = !isUndocumentedOperation,
                    IsIgnored = false
                };
            }
            if (auditEntry.IsEntryIgnoredByPoint)
            {
                if (!blobResult.IgnoredEvents.ContainsKey(auditEntry.Operation))
                {
                    // Starts at 0 because the increment below runs for new and existing stats
                    // alike, leaving the first ignored entry at 1.
                    blobResult.IgnoredEvents.Add(auditEntry.Operation, new AuditOperationStats()
                    {
                        Operation = auditEntry.Operation,
                        RecordType = auditEntry.RecordType,
                        Count = 0,
                        IsDocumented = !isUndocumentedOperation,
                        IsIgnored = true
                    });
                }

                blobResult.IgnoredEvents[auditEntry.Operation].Count++;
            }
        }

        #endregion

        #region STATIC
        /// <summary>
        /// Rewinds the stream, so it must be seekable, and appends ".json" when missing. It reads
        /// the whole stream into a buffer of its Length, looping because Read can return fewer
        /// bytes than requested, then writes the bytes read. File.Create replaces any existing
        /// file.
        /// </summary>
        public static void SaveRawBlobStreamToDisk(Stream stream, string auditBlobDirectoryPath, string fullFilePath)
        {
            ensureAuditBlobDirectory(auditBlobDirectoryPath);
            stream.Seek(0, SeekOrigin.Begin);
            if (!fullFilePath.EndsWith(".json", StringComparison.CurrentCultureIgnoreCase))
            {
                fullFilePath += ".json";
            }

            using (FileStream fileStream = File.Create(fullFilePath, (int)stream.Length))
            {
                byte[] bytesInStream = new byte[stream.Length];
                int totalRead = 0;
                int read;
                while (totalRead < bytesInStream.Length && (read = stream.Read(bytesInStream, totalRead, bytesInStream.Length - totalRead)) > 0)
                {
                    totalRead += read;
                }
                fileStream.Write(bytesInStream, 0, totalRead);
                fileStream.Close();
            }
        }

        /// <summary>
        /// Writes the entries as indented JSON, appending ".json" when missing; File.CreateText
        /// replaces any existing file.
        /// </summary>
        public static void SaveBlobDataToDisk(List<CosmosAuditLogEntry> auditLogEntries, string auditBlobDirectoryPath, string fullFilePath)
        {
            ensureAuditBlobDirectory(auditBlobDirectoryPath);
            if (!fullFilePath.EndsWith(".json", StringComparison.CurrentCultureIgnoreCase))
            {
                fullFilePath += ".json";
            }

            using (StreamWriter sw = File.CreateText(fullFilePath))
            {
                new JsonSerializer() { Formatting = Formatting.Indented }.Serialize(sw, auditLogEntries);
            }
        }

        /// <summary>
        /// Creates the directory, including missing parents, only when it does not already exist.
        /// </summary>
        private static void ensureAuditBlobDirectory(string auditBlobDirectoryPath)
        {
            DirectoryInfo auditBlobDirectoryInfo = new DirectoryInfo(auditBlobDirectoryPath);
            if (!auditBlobDirectoryInfo.Exists)
            {
                auditBlobDirectoryInfo.Create();
            }
        }

        #endregion

    }

    /// <summary>
    /// Target type for items of the "Members" array; only UPN is read.
    /// </summary>
    internal class AuditMembersField
    {
        public string UPN { get; set; }
    }
}
