/*
 * Tree node for showing where a credential is used: each node has a display name and a type, and
 * Children holds nested nodes of the same class, null until set.
 */
using MivaVex.SecurityManager.Base.Enums;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO
{
    public class CredentialUsageDetailsDisplayDTO
    {
        public int CredentialID { get; set; }
        public int TenatID { get; set; }

        public string CredentialUsageDetailDisplayName { get; set; }

        public CredentialUsageDetailsDisplayEnum CredentialUsageDetailDisplayType { get; set; }

        public List<CredentialUsageDetailsDisplayDTO> Children { get; set; }
    }
}
