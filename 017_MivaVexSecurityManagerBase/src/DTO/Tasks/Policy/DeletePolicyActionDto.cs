/*
 * Names a tenant and the ids of the policies deleted from it.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO.Tasks.Policy
{
    public class DeletePolicyActionDto
    {
        public int TenantId { get; set; }
        public List<int> DeletedPolicyIds { get; set; }
    }
}
