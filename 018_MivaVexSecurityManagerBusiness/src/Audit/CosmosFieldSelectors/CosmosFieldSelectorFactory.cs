using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;

namespace MivaVex.SecurityManager.Business.Audit.CosmosFieldSelectors
{
    /// <summary>
    /// The Cosmos DB counterpart of the log index's field selectors: the same fields for each
    /// selector kind. NoFilter (and an unknown kind) gives no selector, so the query reads whole
    /// documents.
    /// </summary>
    public class CosmosFieldSelectorFactory : IFieldSelectorFactory
    {
        private static readonly string[] _otherGeneralFields =
        {
            "RecordType", "AddOnName", "ChannelName", "TeamName", "ObjectId", "Name", "SourceFileName", "GroupDisplayName", "AzureActiveDirectoryEventType", "UserType"
        };

        public IFieldSelector CreateFieldSelector(FieldSelectorTypeEnum fieldSelectorType)
        {
            switch (fieldSelectorType)
            {
                case FieldSelectorTypeEnum.GeneralFieldSelector:
                    return createGeneralFieldSelector<AuditData>();
                case FieldSelectorTypeEnum.ExtendedPropertiesFieldSelector:
                    return createGeneralFieldSelector<ExtendedPropertiesAuditData>();
                case FieldSelectorTypeEnum.CountOnly:
                    return new CosmosFieldSelector(new[] { "Id" });
                case FieldSelectorTypeEnum.UserAnalyticsFieldSelector:
                    return new CosmosFieldSelector(new[] { "Operation", "ObjectId", "CreationTime" });
                case FieldSelectorTypeEnum.SPObjectAnalyticsFieldSelector:
                    return new CosmosFieldSelector(new[] { "Operation", "ObjectId", "CreationTime", "UserId" });
                default:
                    return null;
            }
        }

        /// <summary>
        /// Every property of the audit row type, the fields the operations' details texts name and
        /// the common audit fields.
        /// </summary>
        private static IFieldSelector createGeneralFieldSelector<T>() where T : AuditData
        {
            IEnumerable<string> detailsParameters = ManagementConfigurationCache.Instance.DetailsPlaceholderParameters;

            return new CosmosFieldSelector(typeof(T).GetProperties()
                .Select(x => x.Name)
                .Union(detailsParameters)
                .Union(_otherGeneralFields));
        }
    }
}
