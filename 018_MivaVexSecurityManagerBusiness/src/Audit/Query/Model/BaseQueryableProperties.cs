/*
 * Builds parameterized query text over documents aliased c from a tree of filter objects.
 * BaseQueryableProperties writes the SELECT and WHERE header with organization, time range and
 * optional batch, then appends list filters through QueryDefinitionParametersBuilder; derived
 * classes call the base first and append to the same builder. The builder keeps text and
 * parameters in step, picks unused parameter names, maps some properties to lower-cased normalized
 * fields, and joins filters with AND unless the text ends in an opening parenthesis. Sub queries
 * skip the header and only add filters.
 */
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Audit.Query.Model
{
    public class QueryDefinitionParametersBuilder
    {
        public string QueryText { get; set; }

        /// <summary>
        /// Keys are parameter names without the @ prefix; Dictionary.Add throws on a repeated key,
        /// so every writer picks a name not yet present.
        /// </summary>
        public Dictionary<string, object> Parameters { get; }

        /// <summary>
        /// Properties whose values are compared against a lower-cased copy field, so values for
        /// them are lower-cased too; keys match case-sensitively, so "Operation" is not mapped.
        /// </summary>
        private readonly Dictionary<string, string> _normalizedProperties = new Dictionary<string, string>
        {
            { "operation", "_operationNormalized" },
            { "userId", "_userIdNormalized" },
            { "_targetUserIdNormalized", "_targetUserIdNormalized" }
        };

        public QueryDefinitionParametersBuilder()
        {
            QueryText = "";
            Parameters = new Dictionary<string, object>();
        }

        /// <summary>
        /// Appends one ARRAY_CONTAINS clause testing that the document property is in the list. A
        /// null or empty List adds nothing, the AND operator throws before any text is written, and
        /// a null collection throws when its Operator is read.
        /// </summary>
        public void Populate<T>(QueryableCollection<T> queryableCollection, string parameterName, string propertyName)
        {
            if (queryableCollection.Operator == Enum.ListQueryOperatorEnum.AND)
            {
                throw new NotImplementedException("And condition not implemented");
            }

            if (queryableCollection.HasMembers()) {
                string parameterNameUnique = parameterName;
                int appendNumber = 1;
                // make sure the parameter name is not already used by growing part of it if needed
                while (Parameters.ContainsKey(parameterNameUnique))
                {
                    // Suffixes pile up rather than replace: if "operations" is taken it becomes
                    // "operations1", and if that is taken too, "operations12".
                    parameterNameUnique += appendNumber.ToString();
                    appendNumber++;
                }
                QueryText += " ";
                if (ShouldAddAndToQuery())
                {
                    QueryText += "AND ";
                }
                bool propertyIsNormalized = _normalizedProperties.TryGetValue(propertyName, out string normalizedPropertyName);
                QueryText += $"ARRAY_CONTAINS(@{parameterNameUnique}, c.{(propertyIsNormalized ? normalizedPropertyName : propertyName)})";
                if (propertyIsNormalized)
                {
                    // Example: Operation ["FileUploaded"] becomes ARRAY_CONTAINS(@operations,
                    // c._operationNormalized) with parameter ["fileuploaded"].
                    Parameters.Add(parameterNameUnique, queryableCollection.List.Select(qc => qc.ToString().ToLower()).ToArray());
                } else
                {
                    Parameters.Add(parameterNameUnique, queryableCollection.List.ToArray());
                }
            }
        }

        /// <summary>
        /// Writes one parenthesized group testing the same Value against each listed field, joined
        /// by OR. Nothing is written without fields, with a null Value, or with an empty
        /// List&lt;string&gt;, which passes the IEnumerable&lt;object&gt; check through covariance;
        /// a string does not.
        /// </summary>
        public void Populate<T>(MultiFieldQuery<T> multiFieldQuery)
        {
            if (multiFieldQuery.Operator == Enum.ListQueryOperatorEnum.AND)
            {
                throw new NotImplementedException("And condition not implemented");
            }

            if (!multiFieldQuery.HasMembers() || (multiFieldQuery.Value is IEnumerable<object> values && !values.Any()))
            {
                return;
            }

            if (ShouldAddAndToQuery())
            {
                QueryText += " AND ";
            }
            QueryText += " ( ";

            for (int i = 0; i < multiFieldQuery.FieldNameList.Count; i++)
            {
                if (i > 0)
                {
                    QueryText += " OR";
                }
                
                // Field names go into the text directly, so only letters, digits and underscores
                // pass; anything else throws ArgumentException, leaving text already appended in
                // place.
                string propertyName = toCamel(multiFieldQuery.FieldNameList[i]);
                if (!propertyName.All(ch => char.IsLetterOrDigit(ch) || ch == '_'))
                {
                    throw new ArgumentException($"Invalid field name '{propertyName}'");
                }

                // Example: "UserId" becomes "userId", maps to _userIdNormalized and gets
                // "userIds"; "TargetUser" gives ARRAY_CONTAINS(@targetUsers, c.targetUser).
                string parameterName = toCamel(propertyName + "s");
                string parameterNameUnique = parameterName;
                int appendNumber = 1;
                // make sure the parameter name is not already used by growing part of it if needed
                while (Parameters.ContainsKey(parameterNameUnique))
                {
                    parameterNameUnique += appendNumber.ToString();
                    appendNumber++;
                }

                bool propertyIsNormalized = _normalizedProperties.TryGetValue(propertyName, out string normalizedPropertyName);
                if (propertyIsNormalized)
                {
                    if (multiFieldQuery.Value is List<string> list)
                    {
                        Parameters.Add(parameterNameUnique, list.Select(l => l.ToString().ToLower()).ToArray());
                    }
                    else
                    {
                        // A non-list value on a normalized field is passed as one lower-cased
                        // string, not an array.
                        Parameters.Add(parameterNameUnique, multiFieldQuery.Value.ToString().ToLower());
                    }
                }
                else
                {
                    // A single string is wrapped in a one-element array for ARRAY_CONTAINS; lists
                    // and other values pass unchanged.
                    Parameters.Add(parameterNameUnique, multiFieldQuery.Value is string singleValue ? new[] { singleValue } : (object)multiFieldQuery.Value);
                }

                QueryText += $" ARRAY_CONTAINS(@{parameterNameUnique}, c.{(propertyIsNormalized ? normalizedPropertyName : propertyName)})";
            }
            QueryText += " ) ";
        }

        /// <summary>
        /// Lower-cases only the first character, "UserId" to "userId"; an empty string throws since
        /// str[0] does not exist.
        /// </summary>
        private string toCamel(string str)
        {
            return $"{char.ToLowerInvariant(str[0])}{str.Substring(1)}";
        }


        /// <summary>
        /// Method used to add an And in the middle of search filters since we can combine different querys
        /// </summary>
        public bool ShouldAddAndToQuery()
        {
            // Looks back past trailing whitespace: text ending "@endTime " gives true, text ending
            // " ( " gives false, and empty or blank text gives false.
            for (int i = QueryText.Length - 1; i >= 0; i--)
            {
                char c = QueryText[i];
                if (!char.IsWhiteSpace(c))
                {
                    return !c.Equals('(');
                }
            }
            return false;
        }
    }




    public class BaseQueryableProperties
    {
        /// <summary>
        /// List of RecordTypes to filter by i.e. Exchange. if empty no filter is applied
        /// </summary>
        public QueryableCollection<int> RecordType { get; set; }

        /// <summary>
        /// Tenant in which the data is stored
        /// </summary>
        public Guid OrganizationId { get; set; }

        /// <summary>
        /// Time range in which the events took place 
        /// </summary>
        public QueryableRange<DateTime> CreationTime { get; set; }

        /// <summary>
        /// Where the event took place
        ///    Example: [Microsoft.Exchange, Microsoft.SharePoint] 
        /// </summary>
        public QueryableCollection<string> Workload { get; set; }

        /// <summary>
        /// Type of the events we are interested in 
        ///     Example: [FileUploaded,UserLoggedIn]
        /// </summary>
        public QueryableCollection<string> Operation { get; set; }

        /// <summary>
        /// What user triggered the event 
        /// </summary>
        public QueryableCollection<string> UserId { get; set; }

        /// <summary>
        /// Unique queryId
        /// </summary>
        public virtual Guid Id { get; set; }

        /// <summary>
        /// Unique identifier of the batch of audit data
        /// </summary>
        public Guid? BatchId { get; set; }

        /// <summary>
        /// Used to understand if this is a sub query of a more complex query because this affects filter construction. is internal to our logic to understand that
        /// </summary>
        public bool IsSubQuery { get; set; } = false;



        /// <summary>
        /// Top-level queries overwrite any existing text with the header but keep existing
        /// parameters. startTime, endTime and organizationId are added with Dictionary.Add, so a
        /// builder already holding them throws, and a null CreationTime throws too.
        /// </summary>
        public virtual QueryDefinitionParametersBuilder GenerateQueryDefinitionParameters(
            QueryDefinitionParametersBuilder existingParametersBuilder = null, IFieldSelector fieldSelector = null)
        {

            QueryDefinitionParametersBuilder parametersBuilder = existingParametersBuilder ?? new QueryDefinitionParametersBuilder();

            if (!IsSubQuery) {
                // A field selector's text replaces the default select clause and is followed
                // directly by WHERE.
                string queryText = fieldSelector?.GenerateSelectCommand() ?? "SELECT * FROM c ";
                queryText += $"WHERE c.organizationId = @organizationId AND c.creationTime >= @startTime AND c.creationTime <= @endTime ";
                parametersBuilder.Parameters.Add("startTime", CreationTime.From);
                parametersBuilder.Parameters.Add("endTime", CreationTime.To);
                parametersBuilder.Parameters.Add("organizationId", OrganizationId);
                if (BatchId.HasValue)
                {
                    queryText += $"AND c._auditBatchId = @auditBatchId ";
                    parametersBuilder.Parameters.Add("auditBatchId", BatchId);
                }


                parametersBuilder.QueryText = queryText;
            } 


            // Filters are appended in this fixed order, each only when its list has members.
            if (Operation?.HasMembers() == true)
            {
                parametersBuilder.Populate(Operation, "operations", "operation");
            }

            if (Workload?.HasMembers() == true)
            {
                parametersBuilder.Populate(Workload, "workloads", "workload");
            }

            if (RecordType?.HasMembers() == true)
            {
                parametersBuilder.Populate(RecordType, "recordTypes", "recordType");
            }

            if (UserId?.HasMembers() == true)
            {
                parametersBuilder.Populate(UserId, "userIds", "userId");
            }
            
            return parametersBuilder;
        }
    }
}
