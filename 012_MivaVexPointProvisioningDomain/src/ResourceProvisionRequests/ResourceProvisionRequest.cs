/*
 * Models a provisioning request as an aggregate root whose state moves through a small lifecycle,
 * and each transition records a domain event through AddDomainEvent. A request starts in New;
 * StartApprovalProcess moves it to ApprovalPending, and MarkAsApproved or MarkAsRejected then
 * decide it. StartProvisioning accepts New or Approved, so approval can be skipped, and
 * FinishProvisioning closes a Provisioning request as Completed. A transition from the wrong state
 * throws ProvisionRequestInvalidStatusException, while FailedRequest and Cancel apply from any
 * state. Identity is the typed request id alone.
 */
using System;
using System.Collections.Generic;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Provisioning.Domain.Exceptions;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests.Events;

namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests
{
    public class ResourceProvisionRequest: Entity, IAggregateRoot
    {
        public ResourceProvisionRequestId Id { get; }
        public ResourceProvisionTypeEnum ResourceProvisionType { get; }
        public int? TemplateId { get; private set; }
        public DateTime RequestedOn { get; private set; }
        public int RequesterId { get; private set; }
        public int TenantId { get; private set; }
        public ResourceProvisionStateEnum State { get; private set; }
        public ProvisionObjectBase ProvisionObject { get; private set; }
        public string ErrorMsg { get; private set; }

        /// <summary>
        /// Takes every field as given, including state, timestamp and error message, with no
        /// checks, so a request can be built at any point of its lifecycle. The public constructor
        /// delegates here with UtcNow, New and a null error.
        /// </summary>
        internal ResourceProvisionRequest(ResourceProvisionRequestId processId,
                                     int tenantId,
                                     int requesterId,
                                     int? templateId,
                                     DateTime requestedOn,
                                     ResourceProvisionStateEnum state,
                                     ResourceProvisionTypeEnum provisionType,
                                     ProvisionObjectBase provisionObject,
                                     string errorMsg) {
            Id = processId;
            TenantId = tenantId;
            RequesterId = requesterId;
            TemplateId = templateId;
            RequestedOn = requestedOn;
            State = state;
            ResourceProvisionType = provisionType;
            ProvisionObject = provisionObject;
            ErrorMsg = errorMsg;
        }

        /// <summary>
        /// Initial creation of provision process in new state
        /// </summary>
        public ResourceProvisionRequest(ResourceProvisionRequestId processId,
                                        int tenantId,
                                        int requesterId,
                                        int templateId,
                                        ResourceProvisionTypeEnum provisionType,
                                        ProvisionObjectBase provisionObject)
            : this(processId, tenantId, requesterId, templateId, DateTime.UtcNow, ResourceProvisionStateEnum.New, provisionType, provisionObject, null)
        { 
        }

        /// <summary>
        /// Requires New, then sets ApprovalPending and records an event carrying the requester, the
        /// policy id and ProvisionObject.Name as the item name. ProvisionObject must therefore be
        /// set, because its Name is read here.
        /// </summary>
        public void StartApprovalProcess(int policyId) {
            if (State != ResourceProvisionStateEnum.New)
                throw new  ProvisionRequestInvalidStatusException("You can only start approval process on new provision process");
            
            State = ResourceProvisionStateEnum.ApprovalPending;
            var startingEvent =
                new ResourceProvisionApprovalStartingEvent(Id, this.ResourceProvisionType, RequesterId, policyId, ProvisionObject.Name);
            this.AddDomainEvent(startingEvent);
        }

        /// <summary>
        /// Valid only while ApprovalPending; a request that was never sent to approval, or that is
        /// already decided, throws.
        /// </summary>
        public void MarkAsApproved() {
            if (State != ResourceProvisionStateEnum.ApprovalPending)
                throw new ProvisionRequestInvalidStatusException("Cannot complete approval process on proces that hasn't started");
            
            State = ResourceProvisionStateEnum.Approved;
            
            var completedEvent =
                new ResourceProvisionApprovalCompletedEvent(Id, this.ResourceProvisionType);
            
            this.AddDomainEvent(completedEvent);
        }

        /// <summary>
        /// Mirrors MarkAsApproved: it works only from ApprovalPending and ends in Rejected with a
        /// rejection event.
        /// </summary>
        public void MarkAsRejected() {
            if (State != ResourceProvisionStateEnum.ApprovalPending)
                throw new ProvisionRequestInvalidStatusException("Cannot reject approval process on process that hasn't started");
            
            State = ResourceProvisionStateEnum.Rejected;
            var rejectedEvent =
                new ResourceProvisionApprovalRejectedEvent(this.Id, this.ResourceProvisionType);
            
            this.AddDomainEvent(rejectedEvent);
        }

        /// <summary>
        /// Accepts New as well as Approved, so a request can go straight to provisioning without an
        /// approval step; ApprovalPending, Rejected and every later state throw.
        /// </summary>
        public void StartProvisioning() {
            if (State != ResourceProvisionStateEnum.New &&
                State != ResourceProvisionStateEnum.Approved)
                throw new ProvisionRequestInvalidStatusException("Cannot provision object with process that is not approved");

            State = ResourceProvisionStateEnum.Provisioning;
            var startingEvent =
                new ResourceProvisionStartingEvent(Id, this.ResourceProvisionType);
            this.AddDomainEvent(startingEvent);
        }

        /// <summary>
        /// Change the provisioning process to completed, this means that the resource has been created.
        /// </summary>
        public void FinishProvisioning(Guid createdResourceId) {
            // Only a Provisioning request can complete. The message names the current state, for
            // example "Cannot update process from status: New to Completed".
            if (State != ResourceProvisionStateEnum.Provisioning)
                throw new ProvisionRequestInvalidStatusException(
                    $"Cannot update process from status: {State} to {ResourceProvisionStateEnum.Completed}");
            State = ResourceProvisionStateEnum.Completed;
            // Unlike the other events raised here, the finished event also carries the created
            // resource id and the tenant id.
            var finishedEvent =
                new ResourceProvisionFinishedEvent(Id, this.ResourceProvisionType, createdResourceId, TenantId);
            this.AddDomainEvent(finishedEvent);
        }

        /// <summary>
        /// Change the process to fail and store the error message.
        /// </summary>
        public void FailedRequest(string errorMsg) {
            // No state guard: any state, including Completed or Canceled, becomes Fail and the
            // message is stored.
            this.State = ResourceProvisionStateEnum.Fail;
            this.ErrorMsg = errorMsg;
            var failedEvent = new ResourceProvisionFailedRequestEvent(Id, this.ResourceProvisionType);
            this.AddDomainEvent(failedEvent);
        }

        /// <summary>
        /// Change the process to canceled, this means that the provisioning process is canceled.
        /// </summary>
        public void Cancel() {
            // Like FailedRequest, this applies from any state without a check.
            State = ResourceProvisionStateEnum.Canceled;
            var canceledEvent = new ResourceProvisionCanceledEvent(Id, ResourceProvisionType);
            this.AddDomainEvent(canceledEvent);
        }
        
        /// <summary>
        /// Identity rests on Id alone, not on state or any other field.
        /// </summary>
        protected override IEnumerable<object> GetIdentityComponents()
        {
            yield return Id;
        }

        /// <summary>
        /// Explicit interface member that exposes the typed request id as the non-generic
        /// TypedIdValueBase the aggregate root contract declares.
        /// </summary>
        TypedIdValueBase IAggregateRoot.Id => Id;
    }
}
