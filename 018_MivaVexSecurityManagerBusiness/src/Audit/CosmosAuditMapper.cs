/*
 * Turns Cosmos audit query rows, which are key/value dictionaries, into AuditData-derived DTOs
 * using reflection. Each row's values go into the DTO's Fields dictionary and into any public
 * property with the same name. When requested, the mapper also computes a Details text from the
 * operation's configured placeholder template and an Item value chosen per record type.
 * TransformRawIndexValue separately converts stored raw values for display, swapping operations
 * for configured display names and numeric codes for enum names. Operation lookups go through
 * ManagementConfigurationCache.
 */
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;
using MivaVex.SecurityManager.Base.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AuditRecordTypeEnum = MivaVex.SecurityManager.Business.Audit.Enum.MasterDetailEnums.AuditRecordTypeEnum;
using AuditUserTypeEnum = MivaVex.SecurityManager.Business.Audit.Enum.MasterDetailEnums.AuditUserTypeEnum;
using AuditAddOnTypeEnum = MivaVex.SecurityManager.Business.Audit.Enum.MasterDetailEnums.AuditAddOnTypeEnum;
using AuditAzureActiveDirectoryEventTypeEnum = MivaVex.SecurityManager.Business.Audit.Enum.MasterDetailEnums.AuditAzureActiveDirectoryEventTypeEnum;

namespace MivaVex.SecurityManager.Business.Audit
{ /// <summary>
  /// Class for transforming audit data from repository to DTO mapping.
  /// </summary>
    public class CosmosAuditMapper : IAuditDataMapper
    {

        /// <summary>
        /// A configured operation maps to its DisplayName, which is null if the configuration holds
        /// none. An unknown operation returns its string form, and any other property name passes
        /// through unchanged.
        /// </summary>
        public object TransformRawIndexValue(string propertyName, object propertyValue)
        {
            switch (propertyName)
            {
                case "Operation":
                    return ManagementConfigurationCache.Instance.OperationConfigurationDictionary.ContainsKey(propertyValue.ToString()) ?
                        ((object)ManagementConfigurationCache.Instance.OperationConfigurationDictionary[propertyValue.ToString()]?.DisplayName) :
                        ((object)propertyValue.ToString());
                case "RecordType":
                    return getNameFromEnum(typeof(AuditRecordTypeEnum), propertyValue);
                case "UserType":
                    return getNameFromEnum(typeof(AuditUserTypeEnum), propertyValue);
                case "AddOnType":
                    return getNameFromEnum(typeof(AuditAddOnTypeEnum), propertyValue);
                case "AzureActiveDirectoryEventType":
                    return getNameFromEnum(typeof(AuditAzureActiveDirectoryEventTypeEnum), propertyValue);

                default:
                    return propertyValue;
            }
        }

        /// <summary>
        /// Boxed int or long values are used directly, and other values are parsed as long, so "15"
        /// resolves like 15. A number with no enum member, or a non-numeric value such as "abc", is
        /// returned unchanged.
        /// </summary>
        private static object getNameFromEnum(Type enumType, object value)
        {
            if (value == null)
            {
                return null;
            }
            
            string enumName = null;
            if (value is long || value is int)
            {
                enumName = System.Enum.GetName(enumType, value);
            }
            else if (long.TryParse(value.ToString(), out long longValue))
            {
                enumName = System.Enum.GetName(enumType, longValue);
            }
            if (enumName != null)
            {
                return enumName;
            }

            return value;
        }

        /// <summary>
        /// Methods that maps raw audit data query results to DTO objects.
        /// </summary>
        /// <param name="entries"></param>
        /// <param name="getAdditionalInfos"></param>
        /// <returns></returns>
        public List<TAuditData> ConvertRawAuditResultsToAuditData<TAuditData>(IEnumerable<CosmosAuditLogQueryResultEntry> entries, bool getAdditionalInfos) where TAuditData : AuditData, new()
        {
            List<TAuditData> returnList = new List<TAuditData>();
            Type auditDataType = typeof(TAuditData);
            // These columns are always copied into Fields, even when null or empty.
            HashSet<string> dataFields = new HashSet<string>(new string[] { "CreationTime", "Operation", "RowId", "UserId" ,"Details", "ClientIp" });

            var propertyDictionary = auditDataType.GetProperties().ToDictionary(x => x.Name, x => x);

            var detailField = auditDataType.GetProperty("Details");
            var itemField = auditDataType.GetProperty("Item");

            int errorCount = 0;
            foreach (var currentResultRow in entries)
            {
                TAuditData resultObj = new TAuditData();

                try
                {
                    foreach (var columnValuePair in currentResultRow)
                    {
                        // A column enters Fields if its name ends in "Original", it is in
                        // dataFields, or its value is non-null and not an empty string. For
                        // example, ChannelName "" is skipped, while UserId null is kept.
                        if (isTransformedValue(columnValuePair.Key) || dataFields.Contains(columnValuePair.Key) ||
                            columnValuePair.Value != null && (!(columnValuePair.Value is string) || ((string)columnValuePair.Value).Length > 0))
                        {
                            resultObj.Fields[columnValuePair.Key] = columnValuePair.Value;
                        }

                        if (propertyDictionary.Keys.Contains(columnValuePair.Key))
                        {
                            var value = columnValuePair.Value;
                            if (value != null)
                            {
                                // A value whose type does not fit the property makes SetValue
                                // throw, and the catch below then drops the whole row.
                                propertyDictionary[columnValuePair.Key].SetValue(resultObj, value);
                            }
                        }
                    }
                    
                    // Runs after the column copy, so getDetailsValue can fall back to the DTO's
                    // already populated Operation.
                    if (getAdditionalInfos)
                    {
                        detailField?.SetValue(resultObj, getDetailsValue(resultObj, currentResultRow));
                        itemField?.SetValue(resultObj, getItemValue(currentResultRow));
                    }

                    returnList.Add(resultObj);
                }
                catch (Exception ex1)
                {
                    // Failed rows are left out of the result; only the first five are logged
                    // individually, and a total is logged once more than five fail.
                    errorCount++;
                    if (errorCount <= 5)
                    {
                        var id = currentResultRow.ContainsKey("Id") ? currentResultRow["Id"] : string.Empty;
                        LogManager.WriteException(ex1, $"Failed to map audit entry: {id}", forceOperationLog: false);
                    }
                }
            }
            if (errorCount > 5)
            {
                LogManager.WriteError($"Number of errors while mapping audit data for report: {errorCount}", false, false);
            }

            return returnList;
        }

        private bool isTransformedValue(string propertyName)
        {
            return propertyName.EndsWith("Original");
        }

        /// <summary>
        /// Method used for acquiring detail placeholdeer text from prepared configurations.
        /// </summary>
        /// <param name="auditReportData"></param>
        /// <param name="resultRow"></param>
        /// <returns></returns>
        private string getDetailsValue(AuditData auditReportData, CosmosAuditLogQueryResultEntry resultRow)
        {
            // The "OperationOriginal" column is preferred because it holds the operation key used
            // for the configuration lookup.
            string operation = resultRow.ContainsKey("OperationOriginal") ? resultRow["OperationOriginal"]?.ToString() : auditReportData.Operation;

            if (operation == null || !ManagementConfigurationCache.Instance.OperationConfigurationDictionary.ContainsKey(operation))
            {
                return string.Empty;
            }

            var configEntry = ManagementConfigurationCache.Instance.OperationConfigurationDictionary[operation];

            string detailsPlaceholer = configEntry.DetailsPlaceHolder;
            // A placeholder of "-" means the operation has no details text.
            if (string.Equals(detailsPlaceholer, "-"))
            {
                return string.Empty;
            }
            // The scan walks this untouched copy, since detailsPlaceholer changes as tokens are
            // replaced.
            var caretPlaceholder = detailsPlaceholer;

            while (true)
            {
                //Currently assuming we don't have any } open parenthesis close parenthesis.
                var nameStart = caretPlaceholder.IndexOf("{") + 1;
                var nameEnd = caretPlaceholder.IndexOf("}");
                if (nameStart < 1 || nameEnd < 0)
                {
                    break;
                }

                // Every occurrence of the token is replaced with the row value, or empty if the
                // column is missing or null. For example, "Shared {SourceFileName}" with
                // SourceFileName "a.docx" becomes "Shared a.docx".
                var propertyName = caretPlaceholder.Substring(nameStart, nameEnd - nameStart);
                detailsPlaceholer = detailsPlaceholer.Replace("{" + propertyName + "}", resultRow.ContainsKey(propertyName) ? resultRow[propertyName]?.ToString() ?? string.Empty : string.Empty);

                // Advances past the handled "}", so the next pass finds the next token.
                caretPlaceholder = caretPlaceholder.Substring(nameEnd + 1);
            }

            return detailsPlaceholer;
        }

        /// <summary>
        /// Method is used for acquiring item value for audit item from rows read from blob.
        /// </summary>
        /// <param name="resultRow"></param>
        /// <returns></returns>
        private object getItemValue(CosmosAuditLogQueryResultEntry resultRow)
        {
            int recordType = 0;
            // RecordType is read first, falling back to RecordTypeOriginal when RecordType is
            // absent or not an integer; if neither parses, the item is empty.
            if (!(resultRow.ContainsKey("RecordType") && int.TryParse(resultRow["RecordType"]?.ToString(), out recordType)))
            {
                if (!(resultRow.ContainsKey("RecordTypeOriginal") && int.TryParse(resultRow["RecordTypeOriginal"]?.ToString(), out recordType)))
                {
                    return string.Empty;
                }
            }

            // Each case tries columns from most to least specific and falls back to ObjectId, then
            // empty. A Teams row, for example, yields ChannelName, else TeamName, else ObjectId. A
            // key that exists with a null value returns null, and numbers without a case use the
            // default.
            switch ((AuditRecordTypeEnum)recordType)
            {
                case AuditRecordTypeEnum.MicrosoftTeamsAddOns:
                    return resultRow.ContainsKey("AddOnName") ? resultRow["AddOnName"] : resultRow.ContainsKey("ChannelName") ? resultRow["ChannelName"] : resultRow.ContainsKey("TeamName") ? resultRow["TeamName"] : resultRow.ContainsKey("ObjectId") ? resultRow["ObjectId"] : string.Empty;
                case AuditRecordTypeEnum.MicrosoftTeams:
                    return resultRow.ContainsKey("ChannelName") ? resultRow["ChannelName"] : resultRow.ContainsKey("TeamName") ? resultRow["TeamName"] : resultRow.ContainsKey("ObjectId") ? resultRow["ObjectId"] : string.Empty;
                case AuditRecordTypeEnum.MicrosoftTeamsSettingsOperation:
                    return resultRow.ContainsKey("Name") ? resultRow["Name"] : resultRow.ContainsKey("ObjectId") ? resultRow["ObjectId"] : string.Empty;
                case AuditRecordTypeEnum.SharePointFileOperation:
                    return resultRow.ContainsKey("SourceFileName") ? resultRow["SourceFileName"] : resultRow.ContainsKey("ObjectId") ? resultRow["ObjectId"] : string.Empty;
                case AuditRecordTypeEnum.AzureActiveDirectory:
                    return resultRow.ContainsKey("GroupDisplayName") ? resultRow["GroupDisplayName"] : resultRow.ContainsKey("ObjectId") ? resultRow["ObjectId"] : string.Empty;
                case AuditRecordTypeEnum.SharePoint:
                case AuditRecordTypeEnum.SharePointSharingOperation:
                default:
                    return resultRow.ContainsKey("ObjectId") ? resultRow["ObjectId"] : string.Empty;
            }
        }

    }
}
