/*
 * Holds four optional email customization strings and gives the class value equality. Two
 * instances are equal when all four strings match under ordinal, case-sensitive comparison.
 * GetHashCode folds in the same four strings, so equal instances also hash alike.
 */
using System;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings.PermissionsReview
{
    [TypeScript]
    public class PermissionsReviewEmailSettingsDTO : IEquatable<PermissionsReviewEmailSettingsDTO>
    {
        [TypeScriptIsNullable]
        public string BannerUrl { get; set; }
        [TypeScriptIsNullable]
        public string CustomSubject { get; set; }
        [TypeScriptIsNullable]
        public string CustomMessage { get; set; }
        [TypeScriptIsNullable]
        public string LogoUrl { get; set; }

        public bool Equals(PermissionsReviewEmailSettingsDTO other)
        {
            // A null argument is never equal, and the reference check is a shortcut that skips the
            // field comparison.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // String == compares contents and treats two nulls as equal, so two instances whose
            // fields are all null compare equal.
            return BannerUrl == other.BannerUrl && CustomSubject == other.CustomSubject &&
                   CustomMessage == other.CustomMessage && LogoUrl == other.LogoUrl;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type check stops a derived instance from being treated as equal to a base
            // instance through this overload.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((PermissionsReviewEmailSettingsDTO) obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply wrap around instead of throwing even in a checked build.
            // Each step multiplies the running hash by 397 and XORs in the next field, with null
            // counting as 0; if all four fields are null, the result is 0.
            unchecked
            {
                var hashCode = BannerUrl != null ? BannerUrl.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (CustomSubject != null ? CustomSubject.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (CustomMessage != null ? CustomMessage.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (LogoUrl != null ? LogoUrl.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
