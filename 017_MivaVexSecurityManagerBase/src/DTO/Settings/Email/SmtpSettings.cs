using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings.Email
{
    /// <summary>
    /// Sending through an SMTP server; without a port the client's default is used.
    /// </summary>
    [TypeScript]
    public class SmtpSettings
    {
        [TypeScriptIsNullable]
        public string OutgoingServerName { get; set; }
        [TypeScriptIsNullable]
        public int? Port { get; set; }
        [TypeScriptIsNullable]
        public string SentFrom { get; set; }
        public bool UseEncryptedConnection { get; set; }
        public bool IsAuthenticationRequired { get; set; }
        [TypeScriptIsNullable]
        public string Username { get; set; }
        [TypeScriptIsNullable]
        public string Password { get; set; }
    }
}
