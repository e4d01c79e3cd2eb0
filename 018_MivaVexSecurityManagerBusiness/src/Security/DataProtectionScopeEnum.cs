/*
 * Data protection scopes whose explicit values, 0 and 1, equal the .NET DataProtectionScope
 * members of the same names.
 */
namespace MivaVex.SecurityManager.Business.Security
{
    public enum DataProtectionScopeEnum
    {
        CurrentUser = 0,
        LocalMachine = 1,
    }
}
