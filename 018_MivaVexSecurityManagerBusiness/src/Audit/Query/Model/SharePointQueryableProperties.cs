using MivaVex.SecurityManager.Business.Audit.Query.Enum;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Audit.Query.Model
{
    /// <summary>
    /// Queryable Object for the SharePoint Audit Events
    /// </summary>
    public class SharePointQueryableProperties : BaseQueryableProperties
    {
        /// <summary>
        /// Site ID
        /// </summary>
        public Guid? Site { get; set; }

        /// <summary>
        /// Web ID
        /// </summary>
        public Guid? WebId { get; set; }

        /// <summary>
        /// List ID
        /// </summary>
        public Guid? ListId { get; set; }

        /// <summary>
        /// List Item UniqueId
        /// </summary>
        public Guid? ListItemUniqueId { get; set; }

        /// <summary>
        /// Item Type 
        /// </summary>
        public QueryableCollection<string> ItemType { get; set; }


        /// <summary>
        /// Defaults to the SharePoint workload. Setting Workload afterwards replaces this default.
        /// </summary>
        public SharePointQueryableProperties() : base()
        {
            this.Workload = new QueryableCollection<string>
            {
                List = new List<string> { "SharePoint" }, Operator = ListQueryOperatorEnum.OR
            };
        }

        public override QueryDefinitionParametersBuilder GenerateQueryDefinitionParameters(QueryDefinitionParametersBuilder existingParametersBuilder = null, Base.Interfaces.Audit.IFieldSelector fieldSelector = null)
        {
            QueryDefinitionParametersBuilder parametersBuilder = base.GenerateQueryDefinitionParameters(existingParametersBuilder, fieldSelector);

            // Each set id adds an equality clause with a fixed parameter name. Running this twice
            // on one builder throws because the name already exists.
            if (Site != null)
            {
                parametersBuilder.QueryText += $" AND c.site = @site";
                parametersBuilder.Parameters.Add("site", Site);
            }
            if (WebId != null)
            {
                parametersBuilder.QueryText += $" AND c.webId = @webId";
                parametersBuilder.Parameters.Add("webId", WebId);
            }
            if (ListId != null)
            {
                parametersBuilder.QueryText += $" AND c.listId = @listId";
                parametersBuilder.Parameters.Add("listId", ListId);
            }
            if (ListItemUniqueId != null)
            {
                parametersBuilder.QueryText += $" AND c.listItemUniqueId = @listItemUniqueId";
                parametersBuilder.Parameters.Add("listItemUniqueId", ListItemUniqueId);
            }
            // An ItemType with a null or empty list adds nothing. An AND operator throws.
            if (ItemType != null)
            {
                parametersBuilder.Populate(ItemType, "itemTypes", "itemType");
            }
            return parametersBuilder;
        }
    }
}
