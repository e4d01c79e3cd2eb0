/*
 * Adds an ObjectId filter after the base filters: its one list value is tested against every field
 * named in ObjectId, the fields joined by OR inside one group.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Audit.Query.Model
{
    public class ReportRowAuditQueryableProperties : BaseQueryableProperties
    {
        public MultiFieldQuery<List<string>> ObjectId { get; set; }

        public override QueryDefinitionParametersBuilder GenerateQueryDefinitionParameters(QueryDefinitionParametersBuilder existingParametersBuilder = null, Base.Interfaces.Audit.IFieldSelector fieldSelector = null)
        {
            QueryDefinitionParametersBuilder parametersBuilder = base.GenerateQueryDefinitionParameters(existingParametersBuilder, fieldSelector);

            if (ObjectId != null)
            {
                parametersBuilder.Populate(ObjectId);
            }

            return parametersBuilder;
        }
    }
}
