/*
 * Pairs an alert instance id with the number of mails sent for it.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    public class AlertInstanceExecutions
    {
        public int AlertInstanceId { get; set; }
        public int NumberOfMailsSent { get; set; }
    }
}
