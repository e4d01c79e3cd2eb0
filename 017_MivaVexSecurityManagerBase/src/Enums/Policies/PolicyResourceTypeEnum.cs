/*
 * Site is 0 and User is 1 implicitly, and ExternalUser's explicit 2 continues that run.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Policies
{
    [TypeScript]
    public enum PolicyResourceTypeEnum
    {
        Site,
        User,
        ExternalUser = 2
    }
}
