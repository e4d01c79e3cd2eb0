/*
 * Request to enable or disable a set of policies in one tenant, recording the editor's id.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO.Tasks.Policy
{
    public class ChangePoliciesStateDTO
    {
        public int EditedById { get; set; }

        public bool IsEnabled { get; set; }

        public int TenantId { get; set; }

        public List<int> PolicyIds { get; set; }
    }
}
