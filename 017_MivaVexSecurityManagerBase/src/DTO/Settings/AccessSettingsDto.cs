/*
 * Bundles the edition, the enterprise access settings, the last save result and two optional
 * feature flags into one object, which SettingsDto.Clone detaches from its source through Clone.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings
{
    [TypeScript]
    public class AccessSettingsDto
    {
        public LEE AppEdition { get; set; }

        public EnterpriseAccessSettingsDto EnterpriseAccessSettings { get; set; }

        public OnSaveInfo OnSaveInfo { get; set; }

        [TypeScriptIsNullable]
        public bool? IsPermissionsReviewEnabled { get; set; }

        [TypeScriptIsNullable]
        public bool? IsLifecycleManagementEnabled { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: the copy has its own property slots, but
        /// EnterpriseAccessSettings and OnSaveInfo still reference the same instances, so edits
        /// inside them show in both copies.
        /// </summary>
        public AccessSettingsDto Clone()
        {
            return (AccessSettingsDto) MemberwiseClone();
        }
    }

    [TypeScript]
    public class OnSaveInfo
    {
        public bool IsError { get; set; }
        public string Message { get; set; }
    }
}
