/*
 * Holds one tenant's inactive-content settings: the on/off switch, supported actions as a plain
 * int, reminder and auto-select flags, and custom email text.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class InactiveContentOptionsEntry
    {
        public int TenantId { get; set; }

        public bool IsEnabled { get; set; }

        public int SupportedActions { get; set; }

        public bool ShouldSendReminderBeforeDueDate { get; set; }

        public bool AutoSelectNewResources { get; set; }

        public string EmailCustomSubject { get; set; }

        public string EmailCustomMessage { get; set; }
    }
}
