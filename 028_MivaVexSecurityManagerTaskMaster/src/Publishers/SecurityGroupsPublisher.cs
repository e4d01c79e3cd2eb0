/*
 * Batches refresh statuses for groups by tenant and publishes one collect command per batch to the
 * groups sync queue. PublishCommands fills each tenant's batch up to the cap, publishes it when
 * full and starts a new one, then publishes every tenant's remaining batch. For each batch,
 * publishCommand builds the command, updates each group's sync status in the database and lookup,
 * writes telemetry, and only then publishes at the highest priority found. The queued-duration
 * threshold comes from a global option.
 */
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.TaskMaster.Bus;
using MivaVex.SecurityManager.TaskMaster.Database;
using MivaVex.SecurityManager.TaskMaster.Models.TableTypes;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.TaskMaster.Publishers
{
    public class SecurityGroupsPublisher : PublisherBase<Guid>, ISecurityGroupsPublisher
    {
        private readonly IGlobalOptionsService _globalOptionsService;
        /// <summary>
        /// Cap on groups per command: 120 statuses for one tenant become batches of 50, 50 and 20,
        /// so three commands.
        /// </summary>
        private const int _maxBatchSize = 50;
        
        public SecurityGroupsPublisher(IApplicationTelemetryService applicationTelemetryService, IGlobalOptionsService globalOptionsService) : base(applicationTelemetryService)
        {
            _globalOptionsService = globalOptionsService;
            _publisherType = "Groups";
        }

        protected override IEnumerable<Models.RefreshStatusBase<Guid>> GetRefreshStatuses()
        {
            return DatabaseUtils.GetUnifiedGroupsRefreshStatuses();
        }

        protected override void PublishCommands(List<Models.RefreshStatusBase<Guid>> refreshStatuses, ICommandBus commandBus)
        {
            Dictionary<int, List<SecurityGroupRefreshStatus>> tenantIdUnifiedGroupRefreshStatusDictionary = new Dictionary<int, List<SecurityGroupRefreshStatus>>();
            
            // Each element is cast to SecurityGroupRefreshStatus, so an element of another type
            // throws InvalidCastException.
            foreach (SecurityGroupRefreshStatus item in refreshStatuses)
            {
                if (!tenantIdUnifiedGroupRefreshStatusDictionary.ContainsKey(item.TenantId))
                {
                    tenantIdUnifiedGroupRefreshStatusDictionary[item.TenantId] = new List<SecurityGroupRefreshStatus>();
                }
                if (tenantIdUnifiedGroupRefreshStatusDictionary[item.TenantId].Count < _maxBatchSize)
                {
                    tenantIdUnifiedGroupRefreshStatusDictionary[item.TenantId].Add(item);
                    continue;
                }
                // A full batch is sent before the current item goes into a fresh list, so a
                // tenant's last batch always holds at least one item and waits for the loop below.
                publishCommand(item.TenantId, tenantIdUnifiedGroupRefreshStatusDictionary[item.TenantId], commandBus);
                tenantIdUnifiedGroupRefreshStatusDictionary[item.TenantId] = new List<SecurityGroupRefreshStatus>();
                tenantIdUnifiedGroupRefreshStatusDictionary[item.TenantId].Add(item);
            }
            // Empty input leaves no keys, so nothing is published.
            foreach (int i in tenantIdUnifiedGroupRefreshStatusDictionary.Keys)
            {
                publishCommand(i, tenantIdUnifiedGroupRefreshStatusDictionary[i], commandBus);
            }
        }

        private void publishCommand(int tenantId, List<SecurityGroupRefreshStatus> unifiedGroupRefreshStatuses, ICommandBus commandBus)
        {
            CollectOffice365GroupsCommand collectOffice365GroupsCommand = new CollectOffice365GroupsCommand(tenantId);
            int priority = 0;

            unifiedGroupRefreshStatuses.ForEach(refreshStatus =>
            {
                collectOffice365GroupsCommand.GroupIdRefreshDictionary.Add(refreshStatus.GroupObjectId, refreshStatus.LastRefresh);
                // Overwritten for each item, so the last status in the batch decides the flag.
                collectOffice365GroupsCommand.IsManualTriggered = refreshStatus.IsManualTriggered;

                // Failed groups keep Task_Execution_Failed and every other group is marked Queued.
                SyncStatusEnum syncStatusEnum = refreshStatus.SyncStatus == SyncStatusEnum.Task_Execution_Failed ? refreshStatus.SyncStatus : SyncStatusEnum.Queued;

                int calculatedPriority = CalculatePriority(refreshStatus);

                // Keeps the maximum, starting at 0: priorities 2, 5 and 3 give 5, and negative
                // values leave 0.
                if (calculatedPriority > priority)
                    priority = calculatedPriority;

                DatabaseUtils.UpdateSecurityGroupSyncStatus(refreshStatus.GroupObjectId, tenantId, syncStatusEnum);

                UpdateLookup(refreshStatus.Id, syncStatusEnum);

                writeTelemetry(refreshStatus.Id.ToString(), refreshStatus.SyncStatus.ToString());
            });

            // Blocks until the publish task completes.
            commandBus.Publish(collectOffice365GroupsCommand, Parameters.ServiceBusGroupsSyncQueueName, priority).Wait();
        }

        protected override int JobQueuedDurationThresholdHours 
        { 
            // Read synchronously on each access.
            get { return _globalOptionsService.GetOption_Integer(OptionIDEnum.GroupRefreshThresholdHours).GetAwaiter().GetResult(); }
        }
    }
}
