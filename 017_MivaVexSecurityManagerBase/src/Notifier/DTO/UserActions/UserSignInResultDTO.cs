/*
 * Entity record that adds a sign-in type; id, display name and index pass to EntityDTO and the
 * fourth argument sets SignInType.
 */
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.UserActions
{
    [TypeScript]
    public class UserSignInResultDTO : EntityDTO
    {
        public SignInTypeEnum SignInType { get; set; }

        public UserSignInResultDTO(int id, string displayName, int index, SignInTypeEnum signInType) : base(id, displayName, index)
        {
            SignInType = signInType;
        }
    }
}
