/*
 * Action request applying one sign-in type to a set of user ids, plus the shared action fields.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Users
{
    [TypeScript]
    public class SignInDTO : BaseActionDTO
    {
        public IEnumerable<int> UserIds { get; set; }
        public SignInTypeEnum SignInType { get; set; }
    }
}
