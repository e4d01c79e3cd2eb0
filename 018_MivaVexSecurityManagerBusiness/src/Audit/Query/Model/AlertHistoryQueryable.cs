/*
 * Alert history query that round-trips through JSON with nulls ignored and filters by event id.
 * The JSON key "Id" maps to EventIds while the inherited Guid Id is skipped by the serializer, and
 * generation adds ARRAY_CONTAINS(@eventIds, c.id) after the base filters.
 */
using Newtonsoft.Json;
using System;

namespace MivaVex.SecurityManager.Business.Audit.Query.Model
{
    public class AlertHistoryQueryable : BaseQueryableProperties
    {
        [JsonIgnore]
        public override Guid Id { get; set; }

        [JsonProperty("Id")]
        public QueryableCollection<string> EventIds { get; set; }

        /// <summary>
        /// Shared by both directions, so null properties are left out on write and skipped on read.
        /// </summary>
        private readonly static JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        public static AlertHistoryQueryable GetAuditQueryFromJSON(string jsonConfiguration)
        {
            // A null or empty string returns null without calling the deserializer.
            if (string.IsNullOrEmpty(jsonConfiguration))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<AlertHistoryQueryable>(jsonConfiguration, _settings);
        }

        public string ConvertToJson()
        {
            return JsonConvert.SerializeObject(this, _settings);
        }

        public override QueryDefinitionParametersBuilder GenerateQueryDefinitionParameters(
            QueryDefinitionParametersBuilder existingParametersBuilder = null, Base.Interfaces.Audit.IFieldSelector fieldSelector = null)
        {

            QueryDefinitionParametersBuilder parametersBuilder = base.GenerateQueryDefinitionParameters(
                existingParametersBuilder, fieldSelector);

            if (EventIds != null)
            {
                parametersBuilder.Populate(EventIds, "eventIds", "id");
            }

            return parametersBuilder;
        }
    }
}
