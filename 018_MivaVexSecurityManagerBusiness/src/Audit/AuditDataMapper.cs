/*
 * Turns rows of an index search result into typed audit records. For each row, fields go into the
 * record's Fields dictionary and, where a field name matches a public property of TAuditData, onto
 * that property by reflection. Null entries, empty strings and a fixed set of core column names
 * stay out of Fields. When extra info is requested, Id, RowId, Item and Details are filled
 * afterwards. Item is chosen by record type from a chain of fallback fields, and Details fills a
 * per-operation template from ManagementConfigurationCache. Details may read the Operation
 * property already mapped from the row.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.LogsStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace MivaVex.SecurityManager.Business.Audit
{
    public class AuditDataMapper
    {
      

        public List<TAuditData> ConvertIndexResultToAuditData<TAuditData>(IIndexSearchResult searchResult, bool getAdditionalInfos) where TAuditData : AuditData, new()
        {
            var result = new List<TAuditData>();
            var auditReportDataType = typeof(TAuditData);

            // These columns are kept out of the generic Fields dictionary, but they still reach
            // matching properties through the mapping below.
            var skippedProperties = new HashSet<string>(new[]{"CreationTime", "Operation", "RowId", "UserId","Details","Item","ClientIP" });

            // Properties are looked up once per call rather than once per row.
            var auditReportProperties = auditReportDataType.GetProperties()
                .ToDictionary(x => x.Name, x => x);

            // GetProperty yields null when TAuditData lacks the property, which is why the later
            // SetValue calls use ?.
            PropertyInfo idProperty = auditReportDataType.GetProperty("Id");
            PropertyInfo rowIdProperty = auditReportDataType.GetProperty("RowId");
            PropertyInfo detailsProperty = auditReportDataType.GetProperty("Details");
            PropertyInfo itemProperty = auditReportDataType.GetProperty("Item");

            foreach (var resultRow in searchResult.Results)
            {


                var auditReportData = new TAuditData();
                foreach (var property in resultRow.Fields.Keys)
                {
                    if (!skippedProperties.Contains(property) && resultRow.Fields[property] != null)
                    {
                        // Non-string values are copied even when empty-looking; only zero-length
                        // strings are dropped.
                        if (!(resultRow.Fields[property].Value is string) || ((string)resultRow.Fields[property].Value).Length > 0)
                        {
                            auditReportData.Fields[property] = resultRow.Fields[property].Value;
                        }
                        
                    }

                    if (auditReportProperties.Keys.Contains(property) || resultRow.Fields[property] == null)
                    {
                        var searchResPropire = resultRow.Fields[property];
                        if (searchResPropire != null && searchResPropire.Value != null)
                        {
                            // PropertyInfo.SetValue throws if the field value's type is not
                            // assignable to the property. A null value leaves the property at its
                            // default.
                            auditReportProperties[property].SetValue(auditReportData, searchResPropire.Value);
                        }
                    }
                   
                }

                if(getAdditionalInfos)
                {
                    // Runs after the field loop, so these values overwrite anything the generic
                    // mapping put in Id, RowId, Item or Details.
                    idProperty?.SetValue(auditReportData, getRowId(resultRow));
                    rowIdProperty?.SetValue(auditReportData, resultRow.RowID);
                    itemProperty?.SetValue(auditReportData, getItemValue(resultRow));
                    // Comes last so that getDetailsValue can fall back to the Operation already
                    // set on the record.
                    detailsProperty?.SetValue(auditReportData, getDetailsValue(auditReportData, resultRow));
                }
                

                result.Add(auditReportData);
            }

            return result;
        }

        private object getRowId(IIndexSearchResultRow resultRow)
        {
            if (resultRow.Fields.ContainsKey("Id") && resultRow.Fields["Id"] != null)
            {
                return resultRow.Fields["Id"].Value;
            }
            return null;
        }

        /// <summary>
        /// Reads the record type from RecordType, falling back to RecordTypeOriginal when
        /// RecordType is missing or not an integer. If neither parses, the result is an empty
        /// string. For example, RecordType "x" with RecordTypeOriginal "27" gives 27, which is then
        /// looked up by Name.
        /// </summary>
        private object getItemValue(IIndexSearchResultRow resultRow)
        {
            int recordType = 0;
            if (!resultRow.Fields.ContainsKey("RecordType") || !int.TryParse(resultRow.Fields["RecordType"]?.Value?.ToString(), out recordType))
            {
                if (!resultRow.Fields.ContainsKey("RecordTypeOriginal") || !int.TryParse(resultRow.Fields["RecordTypeOriginal"]?.Value?.ToString(), out recordType))
                {
                    return string.Empty;
                }
            }



            // Each case prefers a type-specific name field, then ObjectId, then an empty string.
            switch (recordType)
            {
                case 26:
                case 25:
                    // Type 26 alone tries AddOnName first. Both 25 and 26 then try ChannelName,
                    // TeamName and ObjectId in that order.
                    if (recordType == 26 && resultRow.Fields.ContainsKey("AddOnName"))
                    {
                        return resultRow.Fields["AddOnName"].Value;
                    }
                    if(!resultRow.Fields.ContainsKey("ChannelName"))
                    {
                        if (!resultRow.Fields.ContainsKey("TeamName"))
                        {
                            return resultRow.Fields.ContainsKey("ObjectId") ? resultRow.Fields["ObjectId"].Value : string.Empty;
                        }
                        return resultRow.Fields["TeamName"].Value;
                    }
                    return resultRow.Fields["ChannelName"].Value;
                case 27:
                    if(!resultRow.Fields.ContainsKey("Name"))
                    {
                        return resultRow.Fields.ContainsKey("ObjectId") ? resultRow.Fields["ObjectId"].Value : string.Empty;
                    }
                    return resultRow.Fields["Name"].Value;
                case 6:
                    if(!resultRow.Fields.ContainsKey("SourceFileName"))
                    {
                        return resultRow.Fields.ContainsKey("ObjectId") ? resultRow.Fields["ObjectId"].Value : string.Empty;
                    }
                    return resultRow.Fields["SourceFileName"].Value;
                case 8:
                    if(!resultRow.Fields.ContainsKey("GroupDisplayName"))
                    {
                        return resultRow.Fields.ContainsKey("ObjectId") ? resultRow.Fields["ObjectId"].Value : string.Empty;
                    }
                    return resultRow.Fields["GroupDisplayName"].Value;
                default:
                    return resultRow.Fields.ContainsKey("ObjectId") ? resultRow.Fields["ObjectId"].Value : string.Empty;
            }
        }

        private string getDetailsValue(AuditData auditReportData, IIndexSearchResultRow resultRow)
        {
            // When the OperationOriginal key is present but its value is null, operationName
            // becomes null and the method returns empty. It does not fall back to Operation in
            // that case.
            string operationName = resultRow.Fields.ContainsKey("OperationOriginal") ? resultRow.Fields["OperationOriginal"].Value?.ToString() : auditReportData.Operation;

            if(operationName is null || !ManagementConfigurationCache.Instance.OperationConfigurationDictionary.ContainsKey(operationName))
            {
                return string.Empty;
            }

            string configDetailsPlaceHolder = ManagementConfigurationCache.Instance.OperationConfigurationDictionary[operationName].DetailsPlaceHolder;
            // A template of exactly "-" means no details are produced for this operation.
            if (string.Equals(configDetailsPlaceHolder,"-"))
            {
                return string.Empty;
            }



            // placeHolder is a shrinking copy used only to find the next {key}. Replacements go
            // into configDetailsPlaceHolder, so repeated keys are all replaced on the first pass.
            // Missing or null fields become empty. For example, "Shared {File} with {User}" with
            // File "a.docx" and no User field gives "Shared a.docx with ".
            string placeHolder = configDetailsPlaceHolder;
            while (true)
            {
                int indexOfStart = placeHolder.IndexOf("{") + 1;
                int endIndex = placeHolder.IndexOf("}");

                // The loop stops once no "{" or no "}" is left in the remaining text.
                if (indexOfStart < 1 || endIndex < 0)
                {
                    break;
                }

                var resultKey = placeHolder.Substring(indexOfStart, endIndex - indexOfStart);
                configDetailsPlaceHolder = configDetailsPlaceHolder.Replace("{" + resultKey + "}", resultRow.Fields.ContainsKey(resultKey) ? resultRow.Fields[resultKey]?.Value?.ToString() ?? string.Empty : string.Empty);
                // Drops the text up to and including the processed "}" so the next iteration finds
                // the following key.
                placeHolder = placeHolder.Substring(endIndex + 1);
            };

            return configDetailsPlaceHolder;
        }



    }
}
