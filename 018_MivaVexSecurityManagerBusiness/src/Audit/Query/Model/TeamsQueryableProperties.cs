/*
 * Audit query for Teams events: Workload is preset to MicrosoftTeams and SkypeForBusiness, and a
 * TeamGuid list with members becomes ARRAY_CONTAINS(@teamGuids, c.teamGuid) after the base
 * filters.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Audit.Query.Model
{
    public class TeamsQueryableProperties : BaseQueryableProperties
    {
        public QueryableCollection<string> TeamGuid { get; set; }

        public TeamsQueryableProperties() : base()
        {
            // Operator stays at the QueryableCollection default, OR, so either workload matches.
            this.Workload = new QueryableCollection<string>
            {
                List = new List<string> { "MicrosoftTeams", "SkypeForBusiness" }
            };
        }

        public override QueryDefinitionParametersBuilder GenerateQueryDefinitionParameters(QueryDefinitionParametersBuilder existingParametersBuilder = null, Base.Interfaces.Audit.IFieldSelector fieldSelector = null)
        {
            QueryDefinitionParametersBuilder parametersBuilder = base.GenerateQueryDefinitionParameters(existingParametersBuilder, fieldSelector);

            if (TeamGuid != null)
            {
                parametersBuilder.Populate(TeamGuid, "teamGuids", "teamGuid");
            }

            return parametersBuilder;
        }
    }
}
