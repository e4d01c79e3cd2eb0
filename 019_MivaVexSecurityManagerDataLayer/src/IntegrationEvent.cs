/*
 * Stores one integration event: its event Guid, originating domain, short and full type names,
 * creation date, correlation and transaction Guids, content as a string and an integer state.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class IntegrationEvent
    {
        public int Id { get; set; }
        public Guid EventId { get; set; }
        public string OriginatingDomain { get; set; }
        public string EventTypeName { get; set; }
        public DateTime CreationDate { get; set; }
        public Guid CorrelationId { get; set; }
        public Guid TransactionId { get; set; }
        public string Content { get; set; }
        public int State { get; set; }
        public string EventTypeFullName { get; set; }
    }
}
