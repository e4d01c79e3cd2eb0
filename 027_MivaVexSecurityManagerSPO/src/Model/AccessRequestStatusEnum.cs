/*
 * Access request states: pending, approved, accepted or declined, numbered 0 to 3.
 */
namespace MivaVex.SecurityManager.SPO.Model
{
    public enum AccessRequestStatusEnum
    {
        Pending,
        Approved,
        Accepted,
        Declined
    }
}
