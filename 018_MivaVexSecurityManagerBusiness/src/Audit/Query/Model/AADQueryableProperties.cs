/*
 * Audit query for Azure AD events: Workload is preset to AzureActiveDirectory, and a GroupID list
 * with members adds ARRAY_CONTAINS(@groupIds, c.groupID) after the base filters.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Audit.Query.Model
{
    public class AADQueryableProperties : BaseQueryableProperties
    {
        public AADQueryableProperties() : base()
        {
            this.Workload = new QueryableCollection<string>
            {
                List = new List<string> { "AzureActiveDirectory" }
            };
        }

        public QueryableCollection<string> GroupID { get; set; }

        public override QueryDefinitionParametersBuilder GenerateQueryDefinitionParameters(QueryDefinitionParametersBuilder existingParametersBuilder = null, Base.Interfaces.Audit.IFieldSelector fieldSelector = null)
        {
            QueryDefinitionParametersBuilder parametersBuilder = base.GenerateQueryDefinitionParameters(existingParametersBuilder, fieldSelector);

            if (GroupID != null)
            {
                // An empty GroupID list adds nothing; one with the AND operator throws
                // NotImplementedException.
                parametersBuilder.Populate(GroupID, "groupIds", "groupID");
            }

            return parametersBuilder;
        }
    }
}
