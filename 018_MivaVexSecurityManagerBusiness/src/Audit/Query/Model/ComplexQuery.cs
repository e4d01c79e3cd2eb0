using MivaVex.SecurityManager.Business.Audit.Query.Enum;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Audit.Query.Model
{
    /// <summary>
    /// ComplexQuery that has multiple query properties, i.e. complex search combining multiple results together
    /// </summary>
    public class ComplexQuery : BaseQueryableProperties
    {
        /// <summary>
        /// Queryable Properties list that is used for complex search i.e. all the records with the operation of C and B but D
        /// </summary>
        public QueryableCollection<BaseQueryableProperties> QueryableProperties { get; set; }

        public MultiFieldQuery<List<string>> QueryDefinition { get; set; }

        /// <summary>
        /// Sub queries default to an OR list that starts empty.
        /// </summary>
        public ComplexQuery() : base()
        {
            QueryableProperties = new QueryableCollection<BaseQueryableProperties>
            {
                Operator = ListQueryOperatorEnum.OR,
                List = new List<BaseQueryableProperties>() 
            };
        }

        /// <summary>
        /// Sub queries are only turned into query text when GenerateQueryDefinitionParameters runs.
        /// </summary>
        public void AddSubQuery(BaseQueryableProperties subQueryableProperties) { 
            QueryableProperties.List.Add(subQueryableProperties); 
        }

        /// <summary>
        /// Setting AND makes generation throw if the sub queries are passed to Populate. The
        /// grouping loop below joins them with this operator.
        /// </summary>
        public void SetSubQueryOperator(ListQueryOperatorEnum subQueryOperator)
        {
            QueryableProperties.Operator = subQueryOperator;
        }

        public override QueryDefinitionParametersBuilder GenerateQueryDefinitionParameters(QueryDefinitionParametersBuilder existingParametersBuilder = null, Base.Interfaces.Audit.IFieldSelector fieldSelector = null)
        {
            QueryDefinitionParametersBuilder parametersBuilder = base.GenerateQueryDefinitionParameters(existingParametersBuilder, fieldSelector);

            if (QueryDefinition != null)
            {
                parametersBuilder.Populate(QueryDefinition);
            }

            // Writes each sub query as "( ... )" and joins them with the sub query operator inside one outer group,
            // for example " ( ( A ) OR ( B ) ) ".
            if (QueryableProperties.HasMembers())
            {
                if (parametersBuilder.ShouldAddAndToQuery())
                {
                    parametersBuilder.QueryText += " AND ";
                }
                parametersBuilder.QueryText += " ( ";
                for (int i = 0; i < QueryableProperties.List.Count; i++)
                {
                    BaseQueryableProperties query = QueryableProperties.List[i];
                    // Marks the query as a sub query so it writes no second SELECT or WHERE
                    // header. This changes the sub query object itself.
                    query.IsSubQuery = true;
                    parametersBuilder.QueryText += " ( ";
                    // Sub queries share this builder, so their parameter names get the numeric
                    // suffixes described in Populate.
                    parametersBuilder = query.GenerateQueryDefinitionParameters(parametersBuilder);
                    parametersBuilder.QueryText += " ) ";
                    if (i < QueryableProperties.List.Count - 1)
                    {
                        parametersBuilder.QueryText += QueryableProperties.Operator == ListQueryOperatorEnum.AND ? " AND " : " OR ";
                    }
                }
                parametersBuilder.QueryText += " ) ";
            }

            return parametersBuilder;
        }
    }

}
