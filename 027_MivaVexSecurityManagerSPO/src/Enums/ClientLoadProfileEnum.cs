/*
 * Client load profiles start at 1; OwnershipData and LoadSharePointGroups are aliases of Full (2).
 */
namespace MivaVex.SecurityManager.SPO.Enums
{
    public enum ClientLoadProfileEnum
    {
        Structure = 1,
        Full,
        LoadProcess,
        OwnershipData = Full,
        LoadSharePointGroups = Full,
    }
}
