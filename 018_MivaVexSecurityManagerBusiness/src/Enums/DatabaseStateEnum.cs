/*
 * Database lifecycle states numbered 0–9; Undefined is 0, so an unset state reads as Undefined
 * rather than Offline or Online.
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    public enum DatabaseStateEnum
    {
        Undefined = 0,
        Offline = 1,
        Online = 2,
        CreatingDatabase = 3,
        UpgradingDatabase = 4,
        DatabaseIsNewerThanApp = 5,
        DatabaseNotConfigured = 6,
        Faulted = 7,
        NonProductionDatabase = 8,
        UpgradeRequired = 9
    }
}
