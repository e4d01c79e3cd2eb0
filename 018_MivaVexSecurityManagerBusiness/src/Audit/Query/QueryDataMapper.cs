/*
 * Turns audit search filters (tenant, date range, users, sites, SharePoint objects, groups,
 * mailboxes, actions) into query-model trees for audit log lookups. The public Map* methods each
 * build a root query with tenant, creation-time range and operation filters. They then attach
 * sub-queries for sites, webs, lists, items, Entra groups and Teams through the private helpers.
 * The Create* helpers at the top build the leaf filters those trees are made of. The three static
 * field-name lists and the membership action list are shared by every call, and their instances
 * are placed into queries directly.
 */
using System;
using System.Collections.Generic;
using static System.HashSetExtensions;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SPO;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Audit.Enum;
using MivaVex.SecurityManager.Business.Audit.Query.Enum;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using EnumExtensions = System.EnumExtensions;
using static MivaVex.SecurityManager.Base.Enums.SiteTypeEnum;
using SiteInfo = MivaVex.SecurityManager.Base.RepositoryDataTypes.Site.SiteInfo;
using SharePointObjectData = MivaVex.SecurityManager.Base.RepositoryDataTypes.SharePointObjectData;

namespace MivaVex.SecurityManager.Business.Audit.Query
{
    /// <summary>
    /// Stateless apart from the public static lists below, so each method builds a fresh query
    /// object per call.
    /// </summary>
    public static class QueryDataMapper
    {
        /// <summary>
        /// Fields a user value is matched against in a user multi-field query; this list instance
        /// becomes the query's FieldNameList.
        /// </summary>
        public static List<string> UserFieldList = new List<string>()
            { "UserId", "_targetUserIdNormalized", "ActorUserId", "AlertEntityId" };

        /// <summary>
        /// Fields a file search string is matched against, used with wildcards enabled by
        /// CreateFileMultiFieldQuery.
        /// </summary>
        public static List<string> FileNameFieldList = new List<string>()
            { "ObjectId", "SiteUrl", "SourceFileName", "DestinationFileName" };

        /// <summary>
        /// Fields a mailbox value is matched against in MapExchangeQueryObject, where wildcards are
        /// enabled.
        /// </summary>
        public static List<string> ExchangeFieldList = new List<string>()
            { "UserId", "MailboxOwnerUPN", "DestMailboxOwnerUPN", "SendOnBehalfOfUserSmtp", "SendAsUserSmtp" };


        /// <summary>
        /// Materialises the sequence with ToList, so a null sequence throws here, and lazy LINQ
        /// input is evaluated once at build time. An IEnumerable&lt;string&gt; passed with a
        /// List&lt;string&gt; field list resolves to this overload rather than the single-value one
        /// below, because IEnumerable&lt;T&gt; is the more specific parameter.
        /// </summary>
        public static MultiFieldQuery<List<T>> CreateMultiFieldQuery<T>(IEnumerable<T> value, List<string> fieldList,
            bool wildcardEnabled = false, bool notOperator = false)
        {
            return new MultiFieldQuery<List<T>>()
            {
                Value = value.ToList(), Operator = ListQueryOperatorEnum.OR, FieldNameList = fieldList,
                WildcardEnabled = wildcardEnabled, NotOperator = notOperator
            };
        }

        /// <summary>
        /// Same as the overload above, but wraps one field name in a new single-item list, as used
        /// for the "Site", "WebId", "ListId" and "ListItemUniqueId" filters.
        /// </summary>
        public static MultiFieldQuery<List<T>> CreateMultiFieldQuery<T>(IEnumerable<T> value, string fieldName,
            bool wildcardEnabled = false, bool notOperator = false)
        {
            return new MultiFieldQuery<List<T>>()
            {
                Value = value.ToList(), Operator = ListQueryOperatorEnum.OR, FieldNameList = new(){fieldName},
                WildcardEnabled = wildcardEnabled, NotOperator = notOperator
            };
        }

        /// <summary>
        /// Keeps the value as given with no ToList. From inside the generic helpers below, a list
        /// argument stays typed as T and lands here.
        /// </summary>
        public static MultiFieldQuery<T> CreateMultiFieldQuery<T>(T value, List<string> fieldList,
            bool wildcardEnabled = false, bool notOperator = false)
        {
            return new MultiFieldQuery<T>()
            {
                Value = value, Operator = ListQueryOperatorEnum.OR, FieldNameList = fieldList,
                WildcardEnabled = wildcardEnabled, NotOperator = notOperator
            };
        }

        /// <summary>
        /// Matches the value against every field in UserFieldList, with no wildcard and no
        /// negation.
        /// </summary>
        public static MultiFieldQuery<T> CreateUserMultiFieldQuery<T>(T value)
        {
            return CreateMultiFieldQuery(value, UserFieldList);
        }

        /// <summary>
        /// Enables wildcards, so a partial file name can match any of the four file fields.
        /// </summary>
        public static MultiFieldQuery<T> CreateFileMultiFieldQuery<T>(T value)
        {
            return CreateMultiFieldQuery(value, FileNameFieldList, true);
        }


        public static QueryableRange<T> CreateQueryableRange<T>(T valueFrom, T valueTo)
        {
            return new QueryableRange<T>()
            {
                From = valueFrom, To = valueTo,
            };
        }

        /// <summary>
        /// The given list is stored as is, not copied, so later changes to it show up in the query.
        /// </summary>
        public static QueryableCollection<T> CreateQueryableCollection<T>(List<T> values, bool wildcardEnabled = false)
        {
            return new QueryableCollection<T>()
            {
                List = values, Operator = ListQueryOperatorEnum.OR, WildcardEnabled = wildcardEnabled
            };
        }

        /// <summary>
        /// Tenant and date range are always set; each other filter is set only when its input is
        /// non-null and non-empty.
        /// </summary>
        public static AuditOverviewQueryableProperties MapAuditOverviewQueryParams(AuditOverviewQueryParams data)
        {
            var query = new AuditOverviewQueryableProperties()
            {
                CreationTime = CreateQueryableRange(data.From, data.To),
                OrganizationId = data.TenantGuid,
            };

            // A null Users gives null > 0, which is false, so null and empty both leave UserId
            // unset.
            if (data.Users?.Count > 0)
            {
                query.UserId =
                    CreateUserMultiFieldQuery(data.Users);
            }

            // Both null and "" skip the file filter, since null?.Length > 0 is false.
            if (data.FileSearch?.Length > 0)
            {
                query.FileName = CreateFileMultiFieldQuery(data.FileSearch);
            }

            if (data.Events?.Count > 0)
            {
                query.Operation = CreateQueryableCollection(data.Events);
            }

            return query;
        }

        /// <summary>
        /// Builds a SharePoint query limited to the given sites, optionally narrowed by user,
        /// object and action. When any site is OneDrive, the OneDrive workload is added and that
        /// site's objects are mapped differently. siteInfos and datePeriod must be non-null.
        /// sharePointObjectData may be null, which adds no object sub-queries.
        /// </summary>
        public static BaseQueryableProperties MapSiteObjectQueryParams(Guid tenantGuid,
            List<SiteInfo> siteInfos, List<SharePointObjectData> sharePointObjectData, 
            IEnumerable<string> auditActions, 
            DateFilterDTO datePeriod,
            IEnumerable<UnifiedGroupData> groupInfos = null, List<string> userIds = null, bool appendVoyagerFiltration = false)
        {
            var query = new ComplexQuery()
            {
                OrganizationId = tenantGuid,
                CreationTime = CreateQueryableRange(datePeriod.From, datePeriod.To),
                //Sites + Webs + Page + List + Folder + File
                Workload = new QueryableCollection<string>()
                {
                    List = new List<string>()
                    {
                        "SharePoint"
                    }
                },
                QueryDefinition = CreateMultiFieldQuery(siteInfos.Select(x => x.Guid.ToString()), "Site")
            };
            

            // Only a null list skips this; an empty list still sets a UserId filter with no
            // entries.
            if (userIds != null)
            {
                query.UserId = CreateQueryableCollection(userIds);
            }
            
            // Holds the DatabaseId of each OneDrive site; addSpObjectData compares it with each
            // object's SiteId to split OneDrive objects from regular ones.
            HashSet<int> onedriveWebIds = new HashSet<int>();
            if (siteInfos.Any(x => x.SiteType == OneDrive))
            {
                //OneDrive workload
                query.Workload.List.Add(AuditWorkloadEnum.OneDrive
                    .GetDescription());
                // AddRange on HashSet comes from the statically imported HashSetExtensions.
                onedriveWebIds.AddRange(siteInfos.Where(x => x.SiteType == OneDrive)
                    .Select(x => x.DatabaseId)); 
            }
            
            // Objects on the OneDrive sites collected above are mapped as OneDrive objects, so
            // their webs are matched by ListId.
            addSpObjectData(sharePointObjectData, query, onedriveWebIds);

            // Leaves Operation unset when there are no actions, rather than setting an empty
            // collection.
            if (auditActions != null && auditActions.Any())
            {
                query.Operation = new QueryableCollection<string>()
                {
                    List = auditActions.ToList()
                };
            }

            //SubQuery OR for group - to get also group related logs
            if (groupInfos != null && groupInfos.Any())
            {
                // Returns early with a new outer query, so when groups are given, the Voyager
                // filtration step below is not reached.
                return appendQueryWithSiteGroupInfo(query, groupInfos);
            }

            // Adds the AND-combined negated CustomUniqueId and UserId sub-query built by
            // appendVoyagerLogsFiltration.
            if (appendVoyagerFiltration)
            {
                appendVoyagerLogsFiltration(query);
            }

            return query;

        }

        /// <summary>
        /// Sorts objects into three id lists: (WebId values, ListId values, ListItemUniqueId
        /// values). Regular Webs go to the first list. DocLibraries, and OneDrive objects of type
        /// Web, go to the second. Files and Folders of both kinds go to the third. Example: regular
        /// Web A, regular DocLibrary B, OneDrive Web C and OneDrive DocLibrary D give ([A], [B, C],
        /// []). D and any Site or Tenant objects fall in no list.
        /// </summary>
        private static (List<string>, List<string>, List<string>) mapSharePointObjectIds(
            IEnumerable<SharePointObjectData> regularSiteObjects,
            IEnumerable<SharePointObjectData> oneDriveSiteObjects = null)
        {
            // Both null yields three empty lists, so the caller adds no sub-queries.
            if (regularSiteObjects == null && oneDriveSiteObjects == null)
            {
                return (new(), new(), new());
            }
            // A null side is replaced by an empty list so the Where/Union chains below can run on
            // it.
            if (oneDriveSiteObjects == null)
            {
                oneDriveSiteObjects = new List<SharePointObjectData>();
            }
            if (regularSiteObjects == null)
            {
                regularSiteObjects = new List<SharePointObjectData>();
            }

            var webIds = regularSiteObjects.Where(x => x.SPObjectTypeID == (int) SharePointObjectTypeEnum.Web)
                .Select(x => x.SPGuid.ToString()).ToList();
            // Union removes duplicate ids, so an id present on both sides appears once.
            var listIds = regularSiteObjects.Where(x => x.SPObjectTypeID == (int) SharePointObjectTypeEnum.DocLibrary)
                .Select(x => x.SPGuid.ToString()).Union(
                    oneDriveSiteObjects.Where(x => x.SPObjectTypeID == (int)SharePointObjectTypeEnum.Web).Select(x => x.SPGuid.ToString()))
                .ToList();
            var itemIds = regularSiteObjects.Where(x =>
                    x.SPObjectTypeID == (int) SharePointObjectTypeEnum.File ||
                    x.SPObjectTypeID == (int) SharePointObjectTypeEnum.Folder)
                .Select(x => x.SPGuid.ToString())
                .Union(
                    oneDriveSiteObjects.Where(x =>
                            x.SPObjectTypeID == (int) SharePointObjectTypeEnum.File ||
                            x.SPObjectTypeID == (int) SharePointObjectTypeEnum.Folder)
                        .Select(x => x.SPGuid.ToString()))
                .ToList();
            
            return (webIds, listIds, itemIds);
        }

        /// <summary>
        /// Builds a principal query for users plus groups. Every group adds its object id to an
        /// Entra group sub-query, a non-empty team id to a Teams sub-query, and a site guid to a
        /// Site sub-query. groupInfos is enumerated without a null check, so it must be non-null,
        /// and userNames must be non-null for ToList. A null auditActions leaves the Operation list
        /// null.
        /// </summary>
        public static BaseQueryableProperties MapPrincipalQueryParams(Guid tenantGuid, IEnumerable<string> userNames,
            IEnumerable<string> auditActions, DateFilterDTO datePeriod, IEnumerable<UnifiedGroupData> groupInfos)
        {
            //Users + Groups + SPGroup
            var query = new ComplexQuery()
            {
                CreationTime = new QueryableRange<DateTime>()
                    { From = datePeriod.From, To = datePeriod.To },
                OrganizationId = tenantGuid,
                QueryDefinition = CreateMultiFieldQuery(userNames, UserFieldList),
                Operation = new QueryableCollection<string>()
                {
                    List = auditActions?.ToList()
                }
            };

            
            List<string> teamGuids = new List<string>();
            List<string> groupObjectIDs = new List<string>();
            List<string> siteGuids = new List<string>();
            foreach (var groupInfo in groupInfos)
            {
                if (!string.IsNullOrEmpty(groupInfo.AuditTeamGuid))
                {
                    teamGuids.Add(groupInfo.AuditTeamGuid);
                }

                // Added for every group, so the Entra sub-query below is always attached, even
                // with an empty list when groupInfos is empty.
                groupObjectIDs.Add(groupInfo.GroupObjectID.ToString());
                
                //Resolving OneDrive audit by Site because we can't get user GroupID from them 
                //due to the change at server side of these parameters .. GroupID is EVERYONE, but specific Group has enough permissions to execute the change
                if (groupInfo.SiteGuid.HasValue)
                {
                    siteGuids.Add(groupInfo.SiteGuid.Value.ToString());
                }
            }
            
            query.AddSubQuery(new AADQueryableProperties()
            {
                GroupID = new QueryableCollection<string>()
                {
                    List = groupObjectIDs
                }
            });

            if (teamGuids.Any())
            {
                query.AddSubQuery(
                    new TeamsQueryableProperties()
                    {
                        TeamGuid = new QueryableCollection<string>()
                        {
                            List = teamGuids
                        }
                    });
            }

            // Site sub-query is added only when at least one group had a SiteGuid.
            if (siteGuids.Any())
            {
                query.AddSubQuery(new ComplexQuery()
                {
                    QueryDefinition = CreateMultiFieldQuery(siteGuids.Select(x => x.ToString()), "Site"),
                });
            }

            return query;
        }
        
        /// <summary>
        /// Same as MapSiteObjectQueryParams without the object sub-queries. Operation is always set
        /// here, with a null list when auditActions is null.
        /// </summary>
        public static BaseQueryableProperties MapSiteQueryParams(Guid tenantGuid, List<SiteInfo> siteInfos, 
            IEnumerable<string> auditActions, 
            DateFilterDTO datePeriod,
            IEnumerable<UnifiedGroupData> groupInfos = null, List<string> userIds = null, bool appendVoyagerFiltration = false)
        {
            var query = new ComplexQuery()
            {
                OrganizationId = tenantGuid,
                CreationTime = CreateQueryableRange(datePeriod.From, datePeriod.To),
                QueryDefinition = CreateMultiFieldQuery(siteInfos.Select(x => x.Guid.ToString()), "Site"),
                Workload = new QueryableCollection<string>()
                {
                    List = new List<string>()
                    {
                        "SharePoint"
                    }
                },
                Operation = new QueryableCollection<string>()
                {
                    List = auditActions?.ToList()
                },
            };

            if (userIds != null)
            {
                query.UserId = CreateQueryableCollection(userIds);
            }

            // Only the workload is extended for OneDrive here; no object ids are split off.
            if (siteInfos.Any(x => x.SiteType == OneDrive))
            {
                query.Workload.List.Add(AuditWorkloadEnum.OneDrive
                    .GetDescription());
            }
            
            //SubQuery OR for group - to get also group related logs
            if (groupInfos != null && groupInfos.Any())
            {
                // As in MapSiteObjectQueryParams, an early return skips the Voyager step below
                // whenever groups are given.
                return appendQueryWithSiteGroupInfo(query, groupInfos);
            }
            
            if (appendVoyagerFiltration)
            {
                appendVoyagerLogsFiltration(query);
            }

            return query;
        }

        /// <summary>
        /// Filters Entra events to the four membership-change actions for the given groups;
        /// groupInfos must be non-null.
        /// </summary>
        public static BaseQueryableProperties MapGroupMembershipChangesParams(Guid tenantGuid, DateFilterDTO datePeriod, IEnumerable<UnifiedGroupData> groupInfos)
        {
            var query = new AADQueryableProperties()
            {
                OrganizationId = tenantGuid,
                CreationTime = CreateQueryableRange(datePeriod.From, datePeriod.To),
                Operation = new QueryableCollection<string>()
                {
                    List = GroupMembershipChangesActions
                },
                GroupID = new QueryableCollection<string>()
                {
                    List = groupInfos.Select(g => g.GroupObjectID.ToString()).ToList()
                }
            };

            return query;
        }

        /// <summary>
        /// Wraps the query so the tenant, time, action and user filters sit on a new outer query.
        /// The original becomes one sub-query beside the group and team sub-queries.
        /// </summary>
        private static BaseQueryableProperties appendQueryWithSiteGroupInfo(BaseQueryableProperties query, IEnumerable<UnifiedGroupData> groupInfos)
        {
            if (!groupInfos.Any())
            {
                return query;
            }
            

            // Copies the shared filters from the incoming query; the instances are shared, not
            // cloned.
            var siteQuery =
                new ComplexQuery()
                {
                    OrganizationId
                        = query.OrganizationId,
                    CreationTime = query.CreationTime,
                    Operation = query.Operation,
                    UserId = query.UserId
                };
            
            // Clears tenant, time and operation on the inner query so they apply only on the outer
            // one; UserId is copied but not cleared.
            query.OrganizationId = Guid.Empty;
            query.CreationTime = null;
            query.Operation = null;
            // Must run after the clearing above, because the same object is then the first
            // sub-query of the new root.
            siteQuery.AddSubQuery(query);

            List<string> teamGuids = new List<string>();
            List<string> groupObjectIds = new List<string>();
            foreach (var groupInfo in groupInfos)
            {
                if (!string.IsNullOrEmpty(groupInfo.AuditTeamGuid))
                {
                    teamGuids.Add(groupInfo.AuditTeamGuid);
                }

                groupObjectIds.Add(groupInfo.GroupObjectID.ToString());
            }

            // Entra group sub-query is always added here, since groupInfos was checked to be
            // non-empty.
            siteQuery.AddSubQuery(new AADQueryableProperties()
            {
                GroupID = new QueryableCollection<string>()
                {
                    List = groupObjectIds
                }
            });
            
            if (teamGuids.Any())
            {
                siteQuery.AddSubQuery(
                    new TeamsQueryableProperties()
                    {
                        TeamGuid = new QueryableCollection<string>()
                        {
                            List = teamGuids
                        }
                    });
            }

            return siteQuery;
        }

        /// <summary>
        /// Principal query by user names, optionally adding one site sub-query that carries the
        /// SharePoint object filters. Groups are then attached to the same root, not to a new
        /// wrapper. userNames must be non-null.
        /// </summary>
        public static BaseQueryableProperties MapPrincipalQueryParams(Guid tenantGuid, IEnumerable<string> userNames,
            IEnumerable<string> auditActions, DateFilterDTO datePeriod, IEnumerable<string> sites,
            IEnumerable<SharePointObjectData> sharePointObjectData = null,IEnumerable<UnifiedGroupData> groupInfos = null)
        {
            //Users + Groups + SPGroup
            var query = new ComplexQuery()
            {
                OrganizationId = tenantGuid,
                CreationTime = CreateQueryableRange(datePeriod.From, datePeriod.To),
                //Users
                QueryDefinition = CreateMultiFieldQuery(userNames, UserFieldList),
                Operation = new QueryableCollection<string>()
                {
                    List = auditActions?.ToList()
                }
            };

            // With no sites, sharePointObjectData is ignored entirely.
            if (sites != null && sites.Any())
            {
                //Site
                var innerQuery = new ComplexQuery();
                innerQuery.QueryDefinition = CreateMultiFieldQuery<string>(sites?.Select(x => x.ToString()), "Site");
                query.AddSubQuery(innerQuery);

                // Object filters nest under the site sub-query, not the root; no OneDrive split is
                // passed, so all objects are mapped as regular.
                addSpObjectData(sharePointObjectData, innerQuery);

            }

            //SubQuery OR for group - to get also group related logs
            if (groupInfos != null && groupInfos.Any())
            {
                // Unlike appendQueryWithSiteGroupInfo, this adds the group sub-queries to the
                // existing root, so tenant, time and actions stay where they are.
                return appendComplexQueryWithSiteGroupInfo(query, groupInfos);
            }

            return query;
        }

        /// <summary>
        /// Adds up to three sub-queries (WebId, ListId, ListItemUniqueId) to the given query and
        /// returns the same instance.
        /// </summary>
        private static ComplexQuery addSpObjectData(IEnumerable<SharePointObjectData> sharePointObjectData, ComplexQuery query, HashSet<int> oneDriveSiteIds = null)
        {
            // An object is OneDrive only when the set exists and contains its SiteId: a null set
            // gives null != true, so every object counts as regular. A null sharePointObjectData
            // passes two nulls, which yields empty lists.
            var (webIds, listIds, itemIds) = mapSharePointObjectIds(sharePointObjectData?.Where(x => oneDriveSiteIds?.Contains(x.SiteId) != true),
                sharePointObjectData?.Where(x => oneDriveSiteIds?.Contains(x.SiteId) == true));

            // Each kind of id gets its own sub-query, and an empty kind adds none.
            if (webIds.Any())
            {
                query.AddSubQuery(new ComplexQuery()
                {
                    QueryDefinition = CreateMultiFieldQuery(webIds, "WebId"),
                });
            }

            if (listIds.Any())
            {
                query.AddSubQuery(new ComplexQuery()
                {
                    //Lists + SPGroup
                    QueryDefinition = CreateMultiFieldQuery(listIds, "ListId"),
                });
            }

            if (itemIds.Any())
            {
                query.AddSubQuery(new ComplexQuery()
                {
                    //File || Folder
                    QueryDefinition = CreateMultiFieldQuery(itemIds, "ListItemUniqueId"),
                });
            }

            return query;
        }

        /// <summary>
        /// Mutates and returns the passed query; an empty groupInfos returns it unchanged.
        /// </summary>
        private static BaseQueryableProperties appendComplexQueryWithSiteGroupInfo(ComplexQuery cquery,
            IEnumerable<UnifiedGroupData> groupInfos)
        {
            if (!groupInfos.Any())
            {
                return cquery;
            }

            List<string> teamGuids = new List<string>();
            List<string> groupObjectIds = new List<string>();
            foreach (var groupInfo in groupInfos)
            {
                if (!string.IsNullOrEmpty(groupInfo.AuditTeamGuid))
                {
                    teamGuids.Add(groupInfo.AuditTeamGuid);
                }

                groupObjectIds.Add(groupInfo.GroupObjectID.ToString());
            }

            // Added for every non-empty group set; the Teams sub-query below is added only when
            // some group has a non-empty AuditTeamGuid.
            cquery.AddSubQuery(new AADQueryableProperties()
            {
                GroupID = new QueryableCollection<string>()
                {
                    List = groupObjectIds
                }
            });
            
            if (teamGuids.Any())
            {
                cquery.AddSubQuery(
                    new TeamsQueryableProperties()
                    {
                        TeamGuid = new QueryableCollection<string>()
                        {
                            List = teamGuids
                        }
                    });
            }

            return cquery;
        }


        /// <summary>
        /// Maps an object type to the item-type values used in queries, combined with OR.
        /// </summary>
        public static QueryableCollection<string> MapSharePointTypeEnumToItemType(
            SharePointObjectTypeEnum sharePointObjectType)
        {
            var collectionItem = new QueryableCollection<string>()
            {
                Operator = ListQueryOperatorEnum.OR,
                List = new List<string>(),
            };
            switch (sharePointObjectType)
            {
                // NotDefined yields an empty list rather than throwing.
                case SharePointObjectTypeEnum.NotDefined:
                    break;
                case SharePointObjectTypeEnum.Site:
                    collectionItem.List.Add("Site");
                    break;
                // A Web matches both the Web and Page item types.
                case SharePointObjectTypeEnum.Web:
                    collectionItem.List.Add("Web");
                    collectionItem.List.Add("Page");
                    break;
                case SharePointObjectTypeEnum.DocLibrary:
                    collectionItem.List.Add("DocumentLibrary");
                    break;
                case SharePointObjectTypeEnum.File:
                    collectionItem.List.Add("File");
                    break;
                case SharePointObjectTypeEnum.Tenant:
                    collectionItem.List.Add("Tenant");
                    break;
                case SharePointObjectTypeEnum.Folder:
                    collectionItem.List.Add("Folder");
                    break;
                // Any enum value not listed above throws, so adding a new SharePointObjectTypeEnum
                // member needs a case here.
                default:
                    throw new ArgumentOutOfRangeException(nameof(sharePointObjectType), sharePointObjectType, null);
            }

            return collectionItem;
        }

        /// <summary>
        /// Exchange-only query. Mailboxes are matched with wildcards across all ExchangeFieldList
        /// fields. Null or empty mailboxes and actions leave those filters unset, so only tenant,
        /// time and workload apply.
        /// </summary>
        public static BaseQueryableProperties MapExchangeQueryObject(Guid tenantGuid,
            IEnumerable<string> auditActions, DateFilterDTO datePeriod, IEnumerable<string> mailboxes)
        {
            var query = new ComplexQuery()
            {
                OrganizationId = tenantGuid,
                CreationTime = CreateQueryableRange(datePeriod.From, datePeriod.To),
                Workload = new QueryableCollection<string>()
                {
                    List = new List<string>()
                    {
                        "Exchange"
                    }
                },
            };

            
            if (mailboxes != null && mailboxes.Any())
            {
                query.QueryDefinition =
                    CreateMultiFieldQuery(mailboxes, ExchangeFieldList, wildcardEnabled: true);
            }

            if (auditActions != null && auditActions.Any())
            {
                query.Operation = new QueryableCollection<string>()
                {
                    List = auditActions.ToList()
                };
            }

            return query;
        }

        /// <summary>
        /// Shared mutable list; MapGroupMembershipChangesParams places this same instance in each
        /// query it builds.
        /// </summary>
        public static List<string> GroupMembershipChangesActions = new List<string>()
        {
            "add member to group",
            "add owner to group",
            "remove member from group",
            "remove owner from group",
        };

        /// <summary>
        /// Adds one sub-query to cquery that ANDs two negated conditions: CustomUniqueId is not
        /// Boolean.TrueString ("True"), and UserId is not "app@sharepoint".
        /// </summary>
        private static BaseQueryableProperties appendVoyagerLogsFiltration(ComplexQuery cquery)
        {
            ComplexQuery query = new ComplexQuery();

            query.AddSubQuery(new ComplexQuery()
            {
                QueryDefinition = CreateMultiFieldQuery(new List<string>() { Boolean.TrueString },
                    "CustomUniqueId", notOperator: true)
            });

            query.AddSubQuery(new ComplexQuery()
            {
                QueryDefinition = CreateMultiFieldQuery(new List<string>() { "app@sharepoint" },
                    "UserId", notOperator: true)
            });

            // Sets AND for this inner node only, so the two negations must both hold, whatever
            // operator cquery uses for its own sub-queries.
            query.SetSubQueryOperator(ListQueryOperatorEnum.AND);
            
            // Attaches the node to the caller's query and returns that same query instance.
            cquery.AddSubQuery(query);
            
            return cquery;
        }
    }
}
