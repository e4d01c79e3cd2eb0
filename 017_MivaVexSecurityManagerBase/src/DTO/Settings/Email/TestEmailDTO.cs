namespace MivaVex.SecurityManager.Base.DTO.Settings.Email
{
    /// <summary>
    /// A test email request: the settings to try, unsaved, and the recipient to send to.
    /// </summary>
    public class TestEmailDTO
    {
        public string SendTo { get; set; }
        public EmailSettingsDto EmailSettings { get; set; }
    }
}
