/*
 * Kinds of beta requests: team, channel or drive, numbered 0 to 2.
 */
namespace MivaVex.SecurityManager.SPO.Enums
{
    public enum BetaRequestTypeEnum
    {
        Team,
        Channel,
        Drive
    }
}
