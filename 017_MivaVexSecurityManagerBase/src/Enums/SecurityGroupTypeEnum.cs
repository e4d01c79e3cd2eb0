namespace MivaVex.SecurityManager.Base.Enums
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    /// <summary>
    /// Numbering starts at 1, and 0 is not a named group type.
    /// </summary>
    [TypeScript]
    public enum SecurityGroupTypeEnum
    {
        [Description("Security Group")]
        SecurityGroup = 1,

        [Description("Distribution List")]
        DistributionList = 2,

        [Description("Mail-Enabled Security Group")]
        MailEnabledSecurity = 3,

        [Description("Unified Group")]
        UnifiedGroup = 4
    }
}
