/*
 * Reads and writes tenant policies, policy violations, their resolver tasks, action logs, ignore
 * entries and automated-workflow default settings. It uses two data paths. One is an Entity
 * Framework context (SSMEntities) created per call, whose entities are mapped to DTOs through the
 * injected IMapper. The other is Dapper calls to stored procedures in the policy schema, made on a
 * connection from SqlUtilities.PointSqlConnection and run through SqlUtilities.OpenWithRetryAsync,
 * with lists sent as tables built by CopyToTable. No state is kept between calls apart from the
 * mapper, and each public method that reaches the database creates and disposes its own context or
 * connection.
 */
using AutoMapper;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Sites;
using MivaVex.SecurityManager.Base.DTO.Tagging;
using MivaVex.SecurityManager.Base.DTO.Tenants;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Errs;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Metadata;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.PolicyEnforcement;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Sites;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tagging;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tenants;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Users;
using MivaVex.SecurityManager.Base.Serializables;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.Standard.Reflection;

using Principal = MivaVex.SecurityManager.DataLayer.Principal;
using User = MivaVex.SecurityManager.DataLayer.User;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Base.DTO.Settings;

namespace MivaVex.SecurityManager.Repository
{
    /// <summary>
    /// Implements IPolicyEnforcementRepository. Instances hold only the mapper, so one instance can
    /// serve independent calls, each working on its own context or connection.
    /// </summary>
    public class PolicyEnforcementRepository : IPolicyEnforcementRepository
    {
        /// <summary>
        /// Converts between DataLayer entities and the policy DTOs, and in UpdatePolicy copies new
        /// option values onto the stored options object.
        /// </summary>
        private readonly IMapper _mapper;

        public PolicyEnforcementRepository(IMapper mapper)
        {
            _mapper = mapper;
        }

        public async Task<IEnumerable<TenantPolicyInfo>> GetAllTenantPolicies(int tenantId, PolicyTypeEnum policyType)
        {
            using (SSMEntities context = new SSMEntities())
            {
                // Unlike GetAllPolicies, this projects the DTO directly in the query, so no mapper
                // runs. The raw OptionsJson text is handed back as TypeSpecificProperties without
                // being deserialized.
                return await context.Policies
                    .Where(p => p.TenantId == tenantId && p.Type == policyType)
                    .Select(p => new TenantPolicyInfo { Id = p.Id, Name = p.Name, Type = p.Type, IsEnabled = p.IsEnabled, TypeSpecificProperties = p.OptionsJson })
                    .ToListAsync();
            }
        }

        public async Task<IEnumerable<PolicyInfo>> GetAllPolicies(int tenantId, bool onlyEnabled = false)
        {
            using (SSMEntities context = new SSMEntities())
            {
                // Every query here is scoped by tenant, and the enabled filter is added only when
                // requested. Both filters are combined before ToListAsync, so they run in the
                // database.
                IQueryable<DataLayer.Policy> q = context.Policies.Where(p => p.TenantId == tenantId);

                if(onlyEnabled)
                {
                    q = q.Where(q => q.IsEnabled);
                }

                // Select is lazy, so the mapping takes place when ToDictionary enumerates it
                // below. From then on, the dictionary values are the single set of DTO instances
                // that get site lists and are returned.
                IEnumerable<PolicyInfo> policies = (await q.ToListAsync()).Select((DataLayer.Policy policy) =>
                {
                    return _mapper.Map<DataLayer.Policy, PolicyInfo>(policy);
                });

                // Fetch sites' ids that are connected to policies
                var policyDict = policies.ToDictionary(mp => mp.Id, mp => mp);
                // A single stored-procedure call fetches the policy/site pairs for all loaded ids.
                // When the tenant has no policies, getPolicySites returns an empty list without
                // touching the database.
                IEnumerable<PolicySiteEntry> policySites = await getPolicySites(policyDict.Keys);

                // build collections of sites for policies that have sites
                policySites
                    .GroupBy(p => p.PolicyId)
                    .ForEach(g =>
                    {
                        // Each group holds every site row for one policy. For example, rows
                        // (policy 3, site 10) and (policy 3, site 12) give policy 3 the SiteIds
                        // [10, 12]. Policies with no rows keep whatever SiteIds the mapper gave
                        // them.
                        policyDict[g.Key].SiteIds = g.Select(x => x.SiteId).ToList();
                    });

                return policyDict.Values;
            }
        }

        private async Task<IEnumerable<PolicySiteEntry>> getPolicySites(IEnumerable<int> policyIds)
        {
            // Returns early on an empty id list, so no connection is opened and no empty table
            // parameter is sent.
            if(!policyIds.Any())
            {
                return new List<PolicySiteEntry>();
            }

            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    // The policy ids are sent as a table-valued parameter built from the id
                    // sequence, and each returned row is read as a PolicyId/SiteId pair.
                    return c.QueryAsync<PolicySiteEntry>("[policy].[GetPolicySites]",
                        new { PolicyIds = policyIds.CopyToTable().AsTableValuedParameter() },
                        commandType: System.Data.CommandType.StoredProcedure);
                });
            }
        }

        public async Task<IEnumerable<PolicyViolationInfo>> GetAllPolicyViolations(int tenantId, bool onlyActive = false)
        {
            using (SSMEntities context = new SSMEntities())
            {
                // Principal is eagerly included, so the mapping below can read each violation's
                // principal from the loaded entities.
                IQueryable<PolicyViolation> q = context.PolicyViolations
                    .Include((PolicyViolation p) => p.Principal)
                    .Where(p => p.TenantId == tenantId);

                // A violation counts as active while its status is PENDING or NEW. Contains on
                // this local array is translated into an IN filter in the SQL.
                TaskStatusEnum[] activePolicyStatuses =
                {
                     TaskStatusEnum.PENDING,
                     TaskStatusEnum.NEW
                };

                if (onlyActive)
                {
                    q = q.Where(q => activePolicyStatuses.Contains(q.Status));
                }

                // The mapping is deferred and runs each time the caller enumerates the result.
                // That happens after the context is disposed, so it works on the already-loaded
                // list of violations and their included principals.
                IEnumerable<PolicyViolationInfo> policies = (await q.ToListAsync()).Select((DataLayer.PolicyViolation violation) =>
                {
                    return _mapper.Map<DataLayer.PolicyViolation, PolicyViolationInfo>(violation);
                });

                return policies;
            }
        }

        public async Task<IEnumerable<PolicyViolationSummary>> GetPolicyViolationsSummary(int tenantId, IEnumerable<TaskStatusEnum> status)
        {
            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    // Each requested status is sent by its integer value, wrapped in FilterIDsType
                    // rows. An empty status sequence still produces an empty table.
                    return c.QueryAsync<PolicyViolationSummary>("[policy].[GetPolicyViolationsSummary]",
                        new
                        {
                            TenantId = tenantId,
                            Statuses = status.Select(x => new FilterIDsType((int)x)).CopyToTable(),
                        },
                        commandType: System.Data.CommandType.StoredProcedure);
                });
            }
        }

        public async Task<IEnumerable<PolicyViolationResourceInfo>> GetAllPolicyViolationResourceInfo(int tenantId)
        {
            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    // This overload sends only the tenant id. The overload below also narrows by
                    // policy type and a date range and calls a different procedure.
                    return c.QueryAsync<PolicyViolationResourceInfo>("[policy].[GetAllPolicyViolationResourceInfo]",
                        new { TenantId = tenantId },
                        commandType: System.Data.CommandType.StoredProcedure);
                });
            }
        }

        public async Task<IEnumerable<PolicyViolationResourceInfo>> GetAllPolicyViolationResourceInfo(int tenantId, 
            PolicyTypeEnum policyType, DateTime dateFrom, DateTime dateTo)
        {
            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    // The date range is passed to the procedure exactly as given. Whether its
                    // bounds are inclusive is decided by the procedure.
                    return c.QueryAsync<PolicyViolationResourceInfo>("[policy].[GetAllPolicyViolationResourceInfoFiltered]",
                        new { TenantId = tenantId, PolicyType = policyType, DateFrom = dateFrom, DateTo = dateTo },
                        commandType: System.Data.CommandType.StoredProcedure);
                });
            }
        }

        public async Task<PolicyViolationInfo> GetPolicyViolation(int policyViolationId)
        {
            using (SSMEntities context = new SSMEntities())
            {
                // FirstAsync throws InvalidOperationException when no violation has this id, so
                // callers get an exception rather than null.
                PolicyViolation pv = await context.PolicyViolations
                    .Include((PolicyViolation p) => p.Principal)
                    .FirstAsync(p => p.Id == policyViolationId);

                return _mapper.Map<PolicyViolation, PolicyViolationInfo>(pv);
            }
        }

        public async Task<IEnumerable<PolicyViolationResolverInfo>> GetPolicyViolationsTasksResolvers(List<int> policyViolationsIds, bool includeCompletedResolvers=false)
        {
            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    // The ids go as a table. When includeCompletedResolvers is false, which is the
                    // default, the procedure receives false for IncludeCompletedResolvers.
                    return c.QueryAsync<PolicyViolationResolverInfo>("[policy].[GetPolicyViolationResolvers]",
                        new {
                            PolicyViolationsIds = policyViolationsIds.CopyToTable(),
                            IncludeCompletedResolvers = includeCompletedResolvers
                        },
                        commandType: System.Data.CommandType.StoredProcedure);
                });
            }
        }

        public async Task<IEnumerable<PolicyViolationTaskInfo>> GetPolicyViolationsTaskInfos(IEnumerable<int> taskIds)
        {
            // An empty task id list returns an empty result without opening a connection.
            if(!taskIds.Any())
            {
                return new List<PolicyViolationTaskInfo>();
            }

            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    return c.QueryAsync<PolicyViolationTaskInfo>("[policy].[GetPolicyViolationTaskInfos]",
                        new
                        {
                            TaskIds = taskIds.CopyToTable().AsTableValuedParameter()
                        },
                        commandType: System.Data.CommandType.StoredProcedure);
                });
            }
        }

        public async Task<PolicyInfo> GetPolicyInfo(int policyId)
        {
            using (SSMEntities context = new SSMEntities())
            {
                // FindAsync looks the policy up by primary key and returns null when it is
                // missing, and that null is turned into an exception here.
                Policy currPolicy = await context.Policies.FindAsync(policyId);

                if(currPolicy == null)
                {
                    throw new Exception($"GetPolicyInfo: policy with ID {policyId} is not found");
                }

                return _mapper.Map<Policy, PolicyInfo>(currPolicy);
            }
        }

        public async Task<int?> GetUserTaskForPolicyViolation(int policyViolationId, int userId)
        {
            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    // QueryFirstOrDefaultAsync yields null when the procedure returns no row. Null
                    // therefore means the user has no task for this violation.
                    return c.QueryFirstOrDefaultAsync<int?>("[policy].[GetUserTaskForPolicyViolation]",
                        new { PolicyViolationId = policyViolationId, UserId = userId },
                        commandType: System.Data.CommandType.StoredProcedure);
                });
            }
        }

        public async Task<IEnumerable<PolicyViolationLogEntry>> GetPolicyViolationLogs(int policyViolationId)
        {
            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    return c.QueryAsync<PolicyViolationLogEntry>("[policy].[GetPolicyViolationLogs]",
                        new { PolicyViolationId = policyViolationId },
                        commandType: System.Data.CommandType.StoredProcedure);
                });
            }
        }

        public async Task<Dictionary<PolicyTypeEnum, List<int>>> GetIgnoredPolicyResources(int tenantId, DateTime today)
        {
            using (SSMEntities context = new SSMEntities())
            {
                // An entry is still in force on its UntilDate itself, because the comparison is
                // >=. Entries that have expired are not loaded.
                List<IgnoredPolicy> entries = await context.IgnoredPolicies
                    .Where(ip => ip.TenantId == tenantId && ip.UntilDate >= today)
                    .ToListAsync();

                // Groups resource ids by policy type. For example, entries (A, 5), (A, 7) and (B,
                // 5) give {A: [5, 7], B: [5]}. Duplicate ids are kept as they are, and no entries
                // give an empty dictionary.
                var policyResources = new Dictionary<PolicyTypeEnum, List<int>>();
                foreach (var entry in entries)
                {
                    if (!policyResources.ContainsKey(entry.PolicyType))
                    {
                        policyResources.Add(entry.PolicyType, new List<int>());
                    }

                    policyResources[entry.PolicyType].Add(entry.ResourceId);
                }

                return policyResources;
            }
        }

        public async Task<IEnumerable<CreatedPolicyViolationResult>> CreatePolicyViolations(int tenantId, IEnumerable<NewPolicyViolationEntry> newPolicyViolationInfos, DateTime createdOn)
        {
            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    // All new violations are inserted in one procedure call with a shared
                    // CreatedOn. The rows the procedure returns come back as
                    // CreatedPolicyViolationResult.
                    return c.QueryAsync<CreatedPolicyViolationResult>("[policy].[InsertPolicyViolations]",
                        new
                        {
                            TenantId = tenantId,
                            CreatedOn = createdOn,
                            NewPolicyViolations = newPolicyViolationInfos.CopyToTable().AsTableValuedParameter()
                        },
                        commandType: System.Data.CommandType.StoredProcedure);
                });
            }
        }

        public async Task<IEnumerable<CreatedPolicyViolationResolverTaskResult>> CreatePolicyViolationTasks(
            int tenantId, int policyViolationId, NewPolicyViolationTaskInfo tasksInfo)
        {
            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                // The connection is opened and disposed here, and the task creation itself is
                // shared with DelegatePolicyViolation.
                return await createPolicyViolationTasksInternal(connection, tenantId, policyViolationId, tasksInfo);
            }
        }

        public async Task CompletePolicyViolation(int policyViolationId, int completedById, TaskStatusEnum newStatusOfActiveResolvers, DateTime completedOn, string comment = null)
        {
            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    // One call passes the completion time, completer, optional comment (null when
                    // omitted) and the status to set on resolvers that are still active.
                    return c.ExecuteAsync("[policy].[CompletePolicyViolation]",
                        new { PolicyViolationId = policyViolationId, CompletedOn = completedOn, CompletedBy = completedById, Comment = comment, NewStatus = newStatusOfActiveResolvers },
                        commandType: System.Data.CommandType.StoredProcedure);
                });
            }
        }

        public async Task CompletePolicyViolationUserTask(int tenantId, int policyViolationId, int userId, DateTime completedOn)
        {
            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    // Completes only the task of the given user for this violation, and the tenant
                    // id is passed along with it.
                    return c.ExecuteAsync("[policy].[CompletePolicyViolationUserTask]",
                        new { TenantId = tenantId, PolicyViolationId = policyViolationId, UserId = userId, CompletedOn = completedOn },
                        commandType: System.Data.CommandType.StoredProcedure);
                });
            }
        }

        public async Task<IEnumerable<CreatedPolicyViolationResolverTaskResult>> DelegatePolicyViolation(int tenantId, int policyViolationId, PolicyViolationUpdateInfo policyViolationInfo, NewPolicyViolationTaskInfo delegatorTaskInfos, DateTime delegatedOn)
        {
            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                // The violation is first updated to the delegated status. Only after this call
                // finishes are the delegate tasks created, on the same connection.
                await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    return c.ExecuteAsync("[policy].[UpdatePolicyViolationToDelegated]",
                        new { PolicyViolationId = policyViolationId, PolicyViolationStatus = policyViolationInfo.Status, DelegatedOn = delegatedOn },
                        commandType: System.Data.CommandType.StoredProcedure);
                });

                // Passes the connection it owns to the helper, so both steps share it and it is
                // disposed at the end of this using block.
                return await createPolicyViolationTasksInternal(connection, tenantId, policyViolationId, delegatorTaskInfos);
            }
        }

        public async Task CreatePolicy(int tenantId, PolicyTypeEnum policyType, PolicyOptions options)
        {
            using (SSMEntities context = new SSMEntities())
            {
                // By default when policy is created it is enabled!!!
                var policy = new DataLayer.Policy
                {
                    TenantId = tenantId,
                    Name = options.PolicyName,
                    IsEnabled = true,
                    OptionsJson = PolicyOptions.ConvertOptionsToJson(options),
                    Type = policyType
                };

                // The new policy's generated Id is not returned to the caller.
                context.Policies.Add(policy);
                await context.SaveChangesAsync();
            }
        }

        public async Task UpdatePolicy(int policyId, PolicyTypeEnum policyType, bool isEnabled, PolicyOptions newOptions)
        {
            using (SSMEntities context = new SSMEntities())
            {
                Policy currPolicy = await context.Policies.FindAsync(policyId);

                if(currPolicy == null)
                {
                    throw new Exception($"UpdatePolicy: policy with ID {policyId} is not found");
                }

                // Refuses a type change, so options of one policy type are never stored under a
                // policy of another type.
                if(currPolicy.Type != policyType)
                {
                    throw new ArgumentException("UpdatePolicy: trying to update options of different policy type");
                }

                // Deserializes the stored options and overlays the new values on them through the
                // mapper. Stored options that are not overwritten by that mapping keep their
                // current values.
                PolicyOptions currentOptions = PolicyOptions.GetOptionsFromJson<PolicyOptions>(currPolicy.OptionsJson);

                _mapper.Map(newOptions, currentOptions);

                // Name, options and enabled flag are all written, and SaveChangesAsync persists
                // them in one update.
                currPolicy.Name = newOptions.PolicyName;
                currPolicy.OptionsJson = PolicyOptions.ConvertOptionsToJson(currentOptions);
                currPolicy.IsEnabled = isEnabled;

                await context.SaveChangesAsync();
            }
        }

        public async Task CreatePolicyViolationActionLog(NewPolicyViolationActionLogInfo logInfo)
        {
            using (SSMEntities context = new SSMEntities())
            {
                // The log DTO is mapped to a PolicyViolationLog entity and inserted with its own
                // context.
                PolicyViolationLog pvLog = _mapper.Map<NewPolicyViolationActionLogInfo, PolicyViolationLog>(logInfo);

                context.PolicyViolationLogs.Add(pvLog);
                await context.SaveChangesAsync();
            }
        }

        public async Task DeletePolicy(int policyId)
        {
            using (SSMEntities context = new SSMEntities())
            {
                Policy currPolicy = await context.Policies.FindAsync(policyId);
                if(currPolicy == null)
                {
                    throw new Exception($"DeletePolicy: policy with ID {policyId} was not found");
                }

                currPolicy.ConnectedSiteCollections.Clear(); // Deletes all connected SiteCollections. This will delete all associated data in dbo.PolicySite table due to CASCADE type relation

                // Before the policy is removed, the workflow-default rows that refer to it are
                // cleared, using the collection that matches its type. Policies of other types
                // skip this step, and the removal and the clears are saved together by
                // SaveChangesAsync.
                switch (currPolicy.Type)
                {
                    case PolicyTypeEnum.AUTOMATED_WORKFLOW_MIN_OWNERS:
                        currPolicy.AutomatedWorkflowDefaultMinOwnersPolicies.Clear();
                        break;
                    case PolicyTypeEnum.AUTOMATED_WORKFLOW_MAX_OWNERS:
                        currPolicy.AutomatedWorkflowDefaultMaxOwnersPolicies.Clear();
                        break;
                    case PolicyTypeEnum.AUTOMATED_WORKFLOW_ORPHANED_RESOURCES:
                        currPolicy.AutomatedWorkflowDefaultOrphanedResourcesPolicies.Clear();
                        break;
                }

                context.Policies.Remove(currPolicy);
                
                await context.SaveChangesAsync();
            }
        }

        public async Task UpdatePoliciesOnSites(List<int> siteIds, List<PolicyTypeEnum> policyTypesToRemove, List<int> policiesToAdd)
        {
            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    // Policy types are sent as integer values. All three lists are passed as
                    // tables, and the procedure applies removal and addition across the given
                    // sites.
                    return c.ExecuteAsync("[policy].[UpdatePoliciesOnSites]",
                        new
                        {
                            PolicyTypesToRemove = policyTypesToRemove.Select(x => (int)x).CopyToTable(),
                            PoliciesToAdd = policiesToAdd.CopyToTable(),
                            SiteIds = siteIds.CopyToTable()
                        },
                        commandType: System.Data.CommandType.StoredProcedure);
                });
            }
        }

        public async Task InsertOrUpdateIgnoredPolicy(int tenantId, PolicyTypeEnum policyType, int resourceId, DateTime ignoreUntilDate)
        {
            using (SSMEntities context = new SSMEntities())
            {
                // The entry is built from the arguments alone, without reading the existing row
                // first.
                var upsertEntry = new IgnoredPolicy
                {
                    TenantId = tenantId,
                    PolicyType = policyType,
                    ResourceId = resourceId,
                    UntilDate = ignoreUntilDate
                };
                // AddOrUpdate without an identifier expression matches the existing row by the
                // entity's key. A match replaces UntilDate and the other values, and no match
                // inserts a new row.
                context.IgnoredPolicies.AddOrUpdate(upsertEntry); // Upsert
                await context.SaveChangesAsync();
            }
        }

        public async Task<IEnumerable<GroupThatViolatesOwnersCount>> GetGroupsThatViolateSpecifiedOwnerCount(IEnumerable<int> siteIds, int? minOwnersCount, int? maxOwnersCount)
        {
            // At least one bound is required, and a missing bound is sent to the procedure as
            // null. Unlike GetOrphanedGroups, an empty site list still calls the procedure.
            if(!minOwnersCount.HasValue && !maxOwnersCount.HasValue)
            {
                throw new ArgumentException("You must specify either MIN or MAX number of owners!");
            }

            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    return c.QueryAsync<GroupThatViolatesOwnersCount>("[policy].[GetGroupsThatViolateSpecifiedOwnerCount]",
                        new
                        {
                            SiteIds = siteIds.CopyToTable().AsTableValuedParameter(),
                            MinOwnersCount = minOwnersCount,
                            MaxOwnersCount = maxOwnersCount
                        },
                        commandType: System.Data.CommandType.StoredProcedure);
                });
            }
        }

        public async Task<IEnumerable<GroupThatViolatesOwnersCount>> GetOrphanedGroups(IEnumerable<int> siteIds)
        {
            // No sites means no groups to check, so an empty list is returned without a database
            // call.
            if(!siteIds.Any())
            {
                return new List<GroupThatViolatesOwnersCount>();
            }

            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    return c.QueryAsync<GroupThatViolatesOwnersCount>("[policy].[GetOrphanedGroups]",
                        new { SiteIds = siteIds.CopyToTable().AsTableValuedParameter() },
                        commandType: System.Data.CommandType.StoredProcedure);
                });
            }
        }

        /// <summary>
        /// Given policy resolutions for policy violations, this method creates tasks
        /// </summary>
        private async Task<IEnumerable<CreatedPolicyViolationResolverTaskResult>> createPolicyViolationTasksInternal(
            SqlConnection sqlConnection, int tenantId, int policyViolationId, NewPolicyViolationTaskInfo taskInfo)
        {
            // The connection belongs to the caller and is not disposed here. The resolver ids are
            // sent as a table, so one call creates tasks for every resolver in taskInfo with the
            // same category, request time and due date.
            return await SqlUtilities.OpenWithRetryAsync(sqlConnection, c =>
            {
                return c.QueryAsync<CreatedPolicyViolationResolverTaskResult>("[policy].[InsertPolicyViolationsResolverTasks]",
                    new
                    {
                        TenantId = tenantId,
                        PolicyViolationId = policyViolationId,
                        TaskCategory = taskInfo.TaskCategory,
                        RequestedOnUTC = taskInfo.RequestedOnUTC,
                        DueDateUTC = taskInfo.DueDateUTC,
                        ResolverIds = taskInfo.ResolverIds.CopyToTable().AsTableValuedParameter()
                    },
                    commandType: System.Data.CommandType.StoredProcedure);
            });
        }

        public async Task<AutomatedWorkflowSettingsDTO> GetAutomatedWorkflowSettings(int tenantId)
        {
            using (SSMEntities context = new SSMEntities())
            {
                // The settings row is keyed by tenant id. FindAsync returns null when the tenant
                // has none, and what the mapper then returns depends on its configuration.
                DataLayer.AutomatedWorkflowOption workflowOption = await context.AutomatedWorkflowOptions.FindAsync(tenantId);
                return _mapper.Map<DataLayer.AutomatedWorkflowOption, AutomatedWorkflowSettingsDTO>(workflowOption);
            }
        }

        public async Task InsertOrUpdateAutomatedWorkflowSettings(int tenantId, AutomatedWorkflowSettingsDTO automatedWorkflowSettings)
        {
            using (SqlConnection connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    // The four default policy ids for min owners, max owners, orphaned resources
                    // and permissions review are passed together, and the procedure inserts or
                    // updates the tenant's settings row.
                    return c.ExecuteAsync("[policy].[InsertOrUpdateAutomatedWorkflowSettings]",
                        new
                        {
                            TenantId = tenantId,
                            MinOwnersPolicyId = automatedWorkflowSettings.DefaultMinOwnersPolicyId,
                            MaxOwnersPolicyId = automatedWorkflowSettings.DefaultMaxOwnersPolicyId,
                            OrphanedResourcesPolicyId = automatedWorkflowSettings.DefaultOrphanedResourcesPolicyId,
                            PermissionsReviewPolicyId = automatedWorkflowSettings.DefaultPermissionsReviewPolicyId
                        },
                        commandType: System.Data.CommandType.StoredProcedure);
                });
            }
        }
    }
}
