/*
 * Audit query for SharePoint events. The constructor presets Workload to SharePoint, and
 * generation adds equality clauses for whichever of the site, web, list and list item ids are set,
 * then an item type list filter, after the base filters on the same builder.
 */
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


        public SharePointQueryableProperties() : base()
        {
            // A caller can replace this Workload before generation; the base then filters by
            // whatever list it holds.
            this.Workload = new QueryableCollection<string>
            {
                List = new List<string> { "SharePoint" }, Operator = ListQueryOperatorEnum.OR
            };
        }

        public override QueryDefinitionParametersBuilder GenerateQueryDefinitionParameters(QueryDefinitionParametersBuilder existingParametersBuilder = null, Base.Interfaces.Audit.IFieldSelector fieldSelector = null)
        {
            QueryDefinitionParametersBuilder parametersBuilder = base.GenerateQueryDefinitionParameters(existingParametersBuilder, fieldSelector);

            // Each set id adds an equality clause with a parameter name made unique within the
            // builder, so running this more than once on one builder is allowed.
            if (Site != null)
            {
                // Names take the current parameter count: after a top-level base run holding
                // startTime, endTime, organizationId and workloads, Site becomes "site4" and a set
                // WebId then "webId5".
                string siteParam = $"site{parametersBuilder.Parameters.Count}";
                // Each clause is written with a leading AND, joined to the filter text already
                // present.
                parametersBuilder.QueryText += $" AND c.site = @{siteParam}";
                parametersBuilder.Parameters.Add(siteParam, Site);
            }
            if (WebId != null)
            {
                string webIdParam = $"webId{parametersBuilder.Parameters.Count}";
                parametersBuilder.QueryText += $" AND c.webId = @{webIdParam}";
                parametersBuilder.Parameters.Add(webIdParam, WebId);
            }
            if (ListId != null)
            {
                string listIdParam = $"listId{parametersBuilder.Parameters.Count}";
                parametersBuilder.QueryText += $" AND c.listId = @{listIdParam}";
                parametersBuilder.Parameters.Add(listIdParam, ListId);
            }
            if (ListItemUniqueId != null)
            {
                string listItemUniqueIdParam = $"listItemUniqueId{parametersBuilder.Parameters.Count}";
                parametersBuilder.QueryText += $" AND c.listItemUniqueId = @{listItemUniqueIdParam}";
                parametersBuilder.Parameters.Add(listItemUniqueIdParam, ListItemUniqueId);
            }
            if (ItemType != null)
            {
                // An ItemType with the AND operator throws NotImplementedException; an empty list
                // adds nothing.
                parametersBuilder.Populate(ItemType, "itemTypes", "itemType");
            }
            return parametersBuilder;
        }
    }
}
