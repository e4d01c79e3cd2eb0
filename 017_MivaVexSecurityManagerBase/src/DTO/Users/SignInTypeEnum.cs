using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Users
{
    [TypeScript]
    public enum SignInTypeEnum
    {
        Block = 0,
        Unblock =1,

        // Names other parts use for the members above: each stands for the same value.
        AllowSignIn = Unblock
    }
}
