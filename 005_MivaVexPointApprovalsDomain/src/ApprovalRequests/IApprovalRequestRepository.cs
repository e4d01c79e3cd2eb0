/*
 * Persistence contract for approval requests: asynchronous lookup by id, synchronous add and
 * update, and id allocation.
 */
using System.Threading.Tasks;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests
{
    public interface IApprovalRequestRepository
    {
        Task<ApprovalRequest> GetById(ApprovalRequestId id);
        void Add(ApprovalRequest request);
        void Update(ApprovalRequest request);
        ApprovalRequestId NextId();
    }
}
