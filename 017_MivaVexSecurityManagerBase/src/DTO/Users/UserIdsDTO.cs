/*
 * Action request naming a set of user ids, plus the shared action fields.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Users
{
    [TypeScript]
    public class UserIdsDTO : BaseActionDTO
    {
        public IEnumerable<int> UserIds { get; set; }
    }
}
