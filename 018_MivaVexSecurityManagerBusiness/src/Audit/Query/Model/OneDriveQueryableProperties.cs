using MivaVex.SecurityManager.Business.Audit.Query.Enum;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Audit.Query.Model
{
    /// <summary>
    /// Audit query and filtering Object for the OneDrive Events
    /// </summary>
    public class OneDriveQueryableProperties : BaseQueryableProperties
    {
        /// <summary>
        /// Optional site filter, compared for equality.
        /// </summary>
        public Guid? Site { get; set; }

        /// <summary>
        /// Always filters to the OneDrive workload unless Workload is replaced after construction.
        /// </summary>
        public OneDriveQueryableProperties() : base()
        {
            this.Workload = new QueryableCollection<string>
            {
                List = new List<string> { "OneDrive" },
                Operator = ListQueryOperatorEnum.OR
            };
        }

        public override QueryDefinitionParametersBuilder GenerateQueryDefinitionParameters(QueryDefinitionParametersBuilder existingParametersBuilder = null, Base.Interfaces.Audit.IFieldSelector fieldSelector = null)
        {

            QueryDefinitionParametersBuilder parametersBuilder = base.GenerateQueryDefinitionParameters(existingParametersBuilder, fieldSelector);

            if (Site != null)
            {
                // Appended after the base filters. The parameter name is "site", suffixed with a
                // number when the shared builder already holds that name.
                string siteParameterName = "site";
                for (int i = 1; parametersBuilder.Parameters.ContainsKey(siteParameterName); i++)
                {
                    siteParameterName = "site" + i;
                }
                parametersBuilder.QueryText += $" AND c.site = @{siteParameterName}";
                parametersBuilder.Parameters.Add(siteParameterName, Site);
            }
            return parametersBuilder;
        }
    }
}
