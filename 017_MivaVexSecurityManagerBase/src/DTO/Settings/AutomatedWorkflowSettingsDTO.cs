/*
 * Holds a tenant's default policy ids for four workflow kinds and an email flag. Each id property
 * stores its value through ensureValue, so any id below 1 is kept as null and readers see either a
 * positive id or null.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings
{
    [TypeScript]
    public class AutomatedWorkflowSettingsDTO
    {
        /// <summary>
        /// These backing fields are written only through the matching setters, so they never hold a
        /// value below 1.
        /// </summary>
        private int? _defaultMinOwnersPolicyId;
        private int? _defaultMaxOwnersPolicyId;
        private int? _defaultOrphanedResourcesPolicyId;
        private int? _defaultPermissionsReviewPolicyId;
        public int TenantId { get; set; }

        [TypeScriptIsNullable]
        public int? DefaultMinOwnersPolicyId
        {
            get { return _defaultMinOwnersPolicyId; }
            set { _defaultMinOwnersPolicyId = ensureValue(value); }
        }

        [TypeScriptIsNullable]
        public int? DefaultMaxOwnersPolicyId
        {
            get { return _defaultMaxOwnersPolicyId; }
            set { _defaultMaxOwnersPolicyId = ensureValue(value); }
        }

        [TypeScriptIsNullable]
        public int? DefaultOrphanedResourcesPolicyId
        {
            get { return _defaultOrphanedResourcesPolicyId; }
            set { _defaultOrphanedResourcesPolicyId = ensureValue(value); }
        }

        [TypeScriptIsNullable]
        public int? DefaultPermissionsReviewPolicyId
        {
            get { return _defaultPermissionsReviewPolicyId; }
            set { _defaultPermissionsReviewPolicyId = ensureValue(value); }
        }

        [TypeScriptIsNullable]
        public bool? IsEmailConfigured { get; set; }

        /// <summary>
        /// Maps 0 and negative values to null and returns positive values unchanged, so 0 and -5
        /// both become null and 7 stays 7. The pattern val is &lt; 1 is false for null, so null
        /// passes through as null.
        /// </summary>
        private int? ensureValue(int? val)
        {
            if (val is < 1)
            {
                return null;
            }

            return val;
        }
    }
}
