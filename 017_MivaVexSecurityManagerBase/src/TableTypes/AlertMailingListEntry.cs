/*
 * Pairs an alert hash with a principal id.
 */
namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class AlertMailingListEntry
    {
        public string AlertHash { get; set; }
        public int PrincipalId { get; set; }
    }
}
