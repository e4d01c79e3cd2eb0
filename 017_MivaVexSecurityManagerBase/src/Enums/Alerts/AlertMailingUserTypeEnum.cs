/*
 * Marks which groups of people an alert mail goes to. As a Flags enum the values add up, so 3
 * means site owners and administrators together.
 */
namespace MivaVex.SecurityManager.Base.Enums.Alerts
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System;
    using System.ComponentModel;

    [TypeScript]
    [Flags]
    public enum AlertMailingUserTypeEnum
    {
        /// <summary>
        /// No member is 0, so a value with no recipient group set prints as "0".
        /// </summary>
        [Description("Site Owners")]
        SiteOwners = 1,
        [Description("MivaVex Point Administrators")]
        MivaVexPointAdmin = 2,
        [Description("Custom Recipients")]
        SpecificPeople = 4,

        // Names other parts use for the members above: each stands for the same value.
        [Description("MivaVex Point Administrators")] PointAdmins = MivaVexPointAdmin,
        [Description("Custom Recipients")] SpecificUsers = SpecificPeople,
        [Description("Custom Recipients")] CustomUsers = SpecificPeople,
        [Description("Site Owners")] Stakeholders = SiteOwners
    }
}
