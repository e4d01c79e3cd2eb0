/*
 * Flattens a domain ApprovableItem into a plain transfer object. The item's Type is copied as its
 * underlying string value, while Identifier and Name are passed through unchanged.
 */
using MivaVex.Point.Approvals.Domain.ApprovalRequests;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests
{
    internal class ApprovableItemDto
    {
        public string Type { get; set; }
        public object Identifier { get; set; }
        public string Name { get; set; } 

        internal static ApprovableItemDto FromApprovableItem(ApprovableItem item)
        {
            return new ApprovableItemDto()
            {
                Type = item.Type.Value,
                Identifier = item.Identifier,
                Name = item.Name
            };
        }
    }
}
