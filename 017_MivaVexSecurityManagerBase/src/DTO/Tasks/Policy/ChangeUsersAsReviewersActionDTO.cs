/*
 * Action payload listing site id and principal id pairs, each a ChangeUsersAsReviewersDto, in
 * addition to the members inherited from BaseActionDTO.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks.Policy
{
    [TypeScript]
    public class ChangeUsersAsReviewersActionDTO: BaseActionDTO
    {
        public IEnumerable<ChangeUsersAsReviewersDto> Principals { get; set; }
    }

    [TypeScript]
    public class ChangeUsersAsReviewersDto
    {
        public int SiteId { get; set; }
        public int PrincipalId { get; set; }
    }
}
