/*
 * Enum numbered 0 to 10; values 0 to 5 carry display text in Description attributes, and 6 to 10
 * carry none.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum LSE
    {
        [Description("Not Valid")]    NV = 0,
        [Description("In Trial")]     IT = 1,
        [Description("Licensed")]      L = 2,
        [Description("Unknown")]        Unknown = 3,
        [Description("Expired")]      Expired = 4,
        [Description("ExpiredTrial")]  ExpiredTrial = 5,
        NotSigned = 6,
        Cancelled = 7,
        Neutral = 8,
        AutoActivate = 9,
        StandardOfflineGrace = 10,

        // Names other parts use for the members above: each stands for the same value.
        [Description("In Trial")] Trial = IT,
        [Description("In Trial")] DemoPeriod = IT,
        /// <summary>
        /// Valid equals 2; Trial and DemoPeriod above equal 1.
        /// </summary>
        [Description("Licensed")] Valid = L,
        [Description("Not Valid")] NotValid = NV,
        [Description("Not Valid")] Invalid = NV,
        [Description("ExpiredTrial")] TrialExpired = ExpiredTrial,
        /// <summary>
        /// NotResolved shares 3 with Unknown; 0, the default, is the member NV together with its
        /// aliases NotValid and Invalid.
        /// </summary>
        [Description("Unknown")] NotResolved = Unknown
    }

    
}
