using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Users
{
    [TypeScript]
    public enum SignInTypeEnum
    {
        Block = 0,
        Unblock =1
    }
}
