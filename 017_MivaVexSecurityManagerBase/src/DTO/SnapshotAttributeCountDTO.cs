/*
 * Pairs a snapshot id with the number of attributes counted for it.
 */
namespace MivaVex.SecurityManager.Base.DTO
{
    public class SnapshotAttributeCountDTO
    {
        public int SnapshotID { get; set; }

        public int AttributeCount { get; set; }
    }
}
