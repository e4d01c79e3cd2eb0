/*
 * Alert instance row with a nullable id, hash, type and scope codes, enabled and global-scope
 * flags, a mailing user flag and two JSON configuration strings.
 */
namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class NewOrUpdatedAlertInstanceEntry
    {
        public int? Id { get; set; }
        public string AlertHash { get; set; }
        public int Type { get; set; }
        public int Scope { get; set; }
        public bool IsEnabled { get; set; }
        public int AlertMailingUserTypeFlag { get; set; }
        public string AdditionalConfigurationJson { get; set; }
        public string MailThrottleConfigurationJson { get; set; }
        public bool IsGlobalScope { get; set; }
    }
}
