/*
 * Holds a tenant's settings for inactive content reviews: an enabled flag, an integer of supported
 * actions, reminder and auto-select flags, and a custom email subject and message.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class InactiveContentOptions
    {
        public int TenantId { get; set; }
        public bool IsEnabled { get; set; }
        public int SupportedActions { get; set; }
        public bool ShouldSendReminderBeforeDueDate { get; set; }
        public bool AutoSelectNewResources { get; set; }
        public string EmailCustomMessage { get; set; }
        public string EmailCustomSubject { get; set; }

        public virtual Tenant Tenant { get; set; }
    }
}
