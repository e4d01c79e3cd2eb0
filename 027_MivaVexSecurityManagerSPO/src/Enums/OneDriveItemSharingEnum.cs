/*
 * Private or shared state of a OneDrive item, with display descriptions.
 */
using System.ComponentModel;

namespace MivaVex.SecurityManager.SPO.Enums
{
    public enum OneDriveItemSharingEnum
    {
        [Description("Private")] Private,
        [Description("Shared")] Shared
    }
}
