/*
 * In-memory repositories for the handler tests, each a dictionary keyed by the int inside its
 * typed id. Ids come from per-store counters that pre-increment from 100, 200, 300, 400, 500 and
 * 600, so the first ids are 101, 201 and so on, and ids from different stores do not overlap
 * within the first hundred. Update methods write nothing back to Items. Tests observe the objects
 * they added, and the Log lists show which writes a handler made and in what order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Domain.Tenants;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Notifications.Core.Configuration;
using MivaVex.Point.Notifications.Core.Notification;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using ResourceTemplate = MivaVex.Point.Provisioning.Domain.ResourceTemplates.ResourceTemplate;
using ResourceTemplateId = MivaVex.Point.Provisioning.Domain.ResourceTemplates.ResourceTemplateId;
using IResourceTemplateRepository = MivaVex.Point.Provisioning.Domain.ResourceTemplates.IResourceTemplateRepository;

namespace Security.Tests.PointApplications
{
    // In-memory stand-ins for the repositories whose real implementations (parts 006, 010, 013) need
    // SQL Server. Each records its writes in Log, in order.

    internal class PolicyStore : IApprovalPolicyRepository
    {
        /// <summary>
        /// Keyed by ApprovalPolicyId.Value, and tests read policies straight from it.
        /// </summary>
        public readonly Dictionary<int, ApprovalPolicy> Items = new Dictionary<int, ApprovalPolicy>();
        public readonly List<string> Log = new List<string>();
        /// <summary>
        /// Separate counters for policies and stage definitions.
        /// </summary>
        private int _nextId = 100, _nextStageId = 200;

        public ApprovalPolicyId NextId() => ApprovalPolicyId.Of(++_nextId);
        public ApprovalStageDefinitionId NextStageId() => ApprovalStageDefinitionId.Of(++_nextStageId);
        /// <summary>
        /// An unknown id yields null rather than an exception.
        /// </summary>
        public Task<ApprovalPolicy> GetById(ApprovalPolicyId id) => Task.FromResult(Items.TryGetValue(id.Value, out var x) ? x : null);
        /// <summary>
        /// Logs before storing. Adding the same id again replaces the earlier policy.
        /// </summary>
        public void Add(ApprovalPolicy policy) { Log.Add("Add " + policy.Id); Items[policy.Id.Value] = policy; }
        /// <summary>
        /// Only logged; Items keeps whatever object was added.
        /// </summary>
        public void Update(ApprovalPolicy policy) => Log.Add("Update " + policy.Id);
        /// <summary>
        /// Removing an absent id is logged and otherwise does nothing.
        /// </summary>
        public Task RemoveById(ApprovalPolicyId id) { Log.Add("Remove " + id); Items.Remove(id.Value); return Task.CompletedTask; }
        /// <summary>
        /// Null when the tenant has no auto-approve policy yet.
        /// </summary>
        public Task<ApprovalPolicy> GetAutoApproveApprovalPolicy(TenantId tenantId) =>
            Task.FromResult(Items.Values.FirstOrDefault(x => x.IsAutoApprovePolicy && x.TenantId.Equals(tenantId)));
    }

    internal class RequestStore : IApprovalRequestRepository
    {
        public readonly Dictionary<int, ApprovalRequest> Items = new Dictionary<int, ApprovalRequest>();
        private int _nextId = 300;

        public Task<ApprovalRequest> GetById(ApprovalRequestId id) => Task.FromResult(Items.TryGetValue(id.Value, out var x) ? x : null);
        public void Add(ApprovalRequest request) => Items[request.Id.Value] = request;
        /// <summary>
        /// Neither logs nor stores, so requests are only ever replaced through Add.
        /// </summary>
        public void Update(ApprovalRequest request) { }
        public ApprovalRequestId NextId() => ApprovalRequestId.Of(++_nextId);
    }

    /// <summary>
    /// One object serves as repository, unit of work and module, so everything a handler does
    /// through any of them lands in the same Log.
    /// </summary>
    internal class NotificationStore : INotificationRepository, IUnitOfWork, INotificationsModule
    {
        public readonly Dictionary<int, Notification> Items = new Dictionary<int, Notification>();
        public readonly List<string> Log = new List<string>();
        private int _nextId = 400;

        /// <summary>
        /// ToList fixes the pending set at call time, so later state changes don't alter the
        /// returned sequence.
        /// </summary>
        public Task<IEnumerable<Notification>> GetAllPendingNotifications() =>
            Task.FromResult(Items.Values.Where(x => x.NotificationState == NotificationStateEnum.DispatchPending).ToList().AsEnumerable());
        public Task<Notification> GetById(NotificationId id) => Task.FromResult(Items.TryGetValue(id.Value, out var x) ? x : null);
        public NotificationId GenerateNextId() => NotificationId.Of(++_nextId);
        public void Add(Notification entity) { Log.Add("Add " + entity.Id); Items[entity.Id.Value] = entity; }
        public void Update(Notification entity) => Log.Add("Update " + entity.Id);
        /// <summary>
        /// Always reports one change saved.
        /// </summary>
        public Task<int> Commit(CancellationToken cancellationToken = default) { Log.Add("Commit"); return Task.FromResult(1); }

        // As the module: records each command it is asked to run.
        public Task<TResult> ExecuteCommand<TResult>(INotificationsCommand<TResult> command) => throw new NotSupportedException();
        /// <summary>
        /// Records the command's type name in Log and the command itself in Commands for later
        /// inspection.
        /// </summary>
        public Task ExecuteCommand(INotificationsCommand command) { Log.Add("Execute " + command.GetType().Name); Commands.Add(command); return Task.CompletedTask; }
        public Task<TResult> ExecuteQuery<TResult>(INotificationsQuery<TResult> query) => throw new NotSupportedException();
        public readonly List<INotificationsCommand> Commands = new List<INotificationsCommand>();
    }

    internal class TemplateStore : IResourceTemplateRepository
    {
        public readonly Dictionary<int, ResourceTemplate> Items = new Dictionary<int, ResourceTemplate>();
        public readonly List<string> Log = new List<string>();
        private int _nextId = 500;

        public Task<ResourceTemplate> GetById(ResourceTemplateId id) => Task.FromResult(Items.TryGetValue(id.Value, out var x) ? x : null);
        /// <summary>
        /// Logs, then removes; an id not present is logged and ignored.
        /// </summary>
        public Task RemoveById(ResourceTemplateId id) { Log.Add("Remove " + id); Items.Remove(id.Value); return Task.CompletedTask; }
        public void Add(ResourceTemplate template) { Log.Add("Add " + template.Id); Items[template.Id.Value] = template; }
        public void Update(ResourceTemplate template) => Log.Add("Update " + template.Id);
        public ResourceTemplateId NextId() => ResourceTemplateId.Of(++_nextId);
    }

    internal class ProvisionRequestStore : IResourceProvisionRequestRepository
    {
        public readonly Dictionary<int, ResourceProvisionRequest> Items = new Dictionary<int, ResourceProvisionRequest>();
        public readonly List<string> Log = new List<string>();
        private int _nextId = 600;

        public Task<ResourceProvisionRequest> GetProvisionRequestById(ResourceProvisionRequestId id) => Task.FromResult(Items.TryGetValue(id.Value, out var x) ? x : null);
        /// <summary>
        /// Logs the state at the moment of each update, so a sequence of updates reads as the
        /// request's state history.
        /// </summary>
        public void UpdateProvisionRequest(ResourceProvisionRequest entity) => Log.Add("Update " + entity.Id + " " + entity.State);
        public void AddProvisionRequest(ResourceProvisionRequest entity) { Log.Add("Add " + entity.Id + " " + entity.State); Items[entity.Id.Value] = entity; }
        /// <summary>
        /// The first id on a fresh store is 601.
        /// </summary>
        public ResourceProvisionRequestId GenerateNewProvisionRequestId() => ResourceProvisionRequestId.Of(++_nextId);
    }
}
