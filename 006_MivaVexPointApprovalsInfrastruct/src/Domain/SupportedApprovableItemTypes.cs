/*
 * Holds a string constant naming the provision-resource-request approvable item type.
 */
namespace MivaVex.Point.Approvals.Infrastructure.Domain
{
	internal static class SupportedApprovableItemTypes
	{
		public const string ProvisionResourceRequest = "PROVISION_RESOURCE_REQUEST";
	}
}
