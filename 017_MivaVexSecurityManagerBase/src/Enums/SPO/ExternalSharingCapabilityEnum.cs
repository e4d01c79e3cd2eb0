/*
 * Sharing capability levels numbered 0 to 3 in declaration order, each with display text in a
 * Description attribute that its aliases repeat.
 */
using MivaVex.SecurityManager.Base.Helpers;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.ComponentModel;

namespace MivaVex.SecurityManager.Base.Enums.SPO
{
    [TypeScript]
    public enum ExternalSharingCapabilityEnum
    {
        /// <summary>
        /// Disabled is 0, so the default value reads as Disabled and also as DisabledSharing.
        /// </summary>
        [Description("Only people in your organization")]
        Disabled,
        [Description("New and existing guests")]
        ExternalUserSharingOnly,
        [Description("Anyone")]
        ExternalUserAndGuestSharing,
        [Description("Existing guests only")]
        ExistingExternalUserSharingOnly,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Only people in your organization")] DisabledSharing = Disabled,
        [Description("Anyone")] AnonymousUserSharingAndExternalGuestSharing = ExternalUserAndGuestSharing
    }
}
