/*
 * Enum numbered 0 to 8; values 0 to 3 carry display text in Description attributes, and 4 to 8
 * carry none.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum LEE
    {
        [Description("None")]        None = 0,
        [Description("Enterprise")]       Enterprise =1,
        [Description("Non-Commercial")]    NonCommercial=2,
        [Description("Trial-Period")]     TrialPeriod=3,
        BUSINESS = 4,
        STANDARD = 5,
        LicensePermium = 6,
        L400 = 7,
        L500 = 8,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Enterprise")] ENTERPRISE = Enterprise,
        /// <summary>
        /// Aliases repeat their target's Description, so reading the Description through any name
        /// for 1, 2 or 3 gives the same text.
        /// </summary>
        [Description("Enterprise")] LicenseEnterprise = Enterprise,
        [Description("Trial-Period")] Trial = TrialPeriod,
        [Description("Trial-Period")] LicenseTrial = TrialPeriod,
        [Description("Non-Commercial")] Community = NonCommercial,
        [Description("Non-Commercial")] Free = NonCommercial,
        /// <summary>
        /// NA shares 0, the default, with None.
        /// </summary>
        [Description("None")] NA = None
    }

    
}
