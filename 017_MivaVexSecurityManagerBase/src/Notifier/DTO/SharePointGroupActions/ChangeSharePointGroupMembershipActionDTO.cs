/*
 * Action payload extending the tenant id and URL with a list of principal and group id pairs;
 * PrincipalGroupPairDTO defines each pair.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.SharePointGroupActions
{
    [TypeScript]
    public class ChangeSharePointGroupMembershipActionDTO : BaseActionDTO
    {
        public List<PrincipalGroupPairDTO> MemberGroupIdPairs { get; set; }
    }

    [TypeScript]
    public class PrincipalGroupPairDTO
    {
        public int PrincipalID { get; set; }
        public int GroupID { get; set; }
    }
}
