/*
 * Numbers group kinds from 0 to 13 without gaps; the four labelled kinds, 1 to 4, also have
 * further names.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    [TypeScript]
    public enum SecurityGroupTypeEnum
    {
        /// <summary>
        /// Declaration order does not set values: the labelled kinds come first, yet None, declared
        /// after them, is still 0 and the default.
        /// </summary>
        [Description("Security Group")]
        SecurityGroup = 1,

        [Description("Distribution List")]
        DistributionList = 2,

        [Description("Mail-Enabled Security Group")]
        MailEnabledSecurity = 3,

        [Description("Unified Group")]
        UnifiedGroup = 4,
        /// <summary>
        /// The members from None to FlatSecurityGroup carry no Description.
        /// </summary>
        None = 0,
        Cloud = 5,
        SharePoint = 6,
        Onedrive = 7,
        PrivateChannel = 8,
        SPListUnified = 9,
        Team = 10,
        Unknown = 11,
        FalconGroup = 12,
        FlatSecurityGroup = 13,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Security Group")] Security = SecurityGroup,
        [Description("Security Group")] StandardSecurityGroup = SecurityGroup,
        [Description("Security Group")] SecurityOnly = SecurityGroup,
        [Description("Distribution List")] Distribution = DistributionList,
        [Description("Distribution List")] MailOnly = DistributionList,
        [Description("Mail-Enabled Security Group")] MailSecurity = MailEnabledSecurity,
        [Description("Mail-Enabled Security Group")] Mail_Security = MailEnabledSecurity,
        [Description("Mail-Enabled Security Group")] MailEnabledSecurityGroup = MailEnabledSecurity,
        /// <summary>
        /// Microsoft365, MicrosoftGroup and O365 all equal UnifiedGroup (4) and share its label, so
        /// 4 reads "Unified Group" under any of them.
        /// </summary>
        [Description("Unified Group")] Microsoft365 = UnifiedGroup,
        [Description("Unified Group")] MicrosoftGroup = UnifiedGroup,
        [Description("Unified Group")] O365 = UnifiedGroup
    }
}
