/*
 * Kinds of user behind an audit event; Unknown is the default 0.
 */
namespace MivaVex.SecurityManager.Base.Enums.Alerts
{
    public enum AuditEventUserTypeEnum
    {
        Unknown = 0,
        Internal = 1,
        Guest = 2,
        AnonymousLink = 3
    }
}
