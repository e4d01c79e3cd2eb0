using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Audit.Query.Model
{
    /// <summary>
    /// Overview query with multi-field user and file-name matches.
    /// </summary>
    public class AuditOverviewQueryableProperties : BaseQueryableProperties
    {
        public MultiFieldQuery<List<string>> UserId { get; set; }

        public MultiFieldQuery<string> FileName { get; set; }

        public override QueryDefinitionParametersBuilder GenerateQueryDefinitionParameters(QueryDefinitionParametersBuilder existingParametersBuilder = null, Base.Interfaces.Audit.IFieldSelector fieldSelector = null)
        {
            QueryDefinitionParametersBuilder parametersBuilder = base.GenerateQueryDefinitionParameters(existingParametersBuilder, fieldSelector);

            // UserId and FileName are written into the query. The UserId here hides the base UserId list,
            // so it is written here as well.
            if (UserId != null)
            {
                parametersBuilder.Populate(UserId);
            }

            if (FileName != null)
            {
                parametersBuilder.Populate(FileName);
            }

            return parametersBuilder;
        }
    }
}
