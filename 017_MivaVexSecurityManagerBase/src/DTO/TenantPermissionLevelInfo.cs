/*
 * A permission level that is compared and hashed by Title alone.
 */
namespace MivaVex.SecurityManager.Base.DTO
{
    public class TenantPermissionLevelInfo
    {
        public string Title { get; set; }

        public bool Equals(TenantPermissionLevelInfo farmPermissionLevelInfo)
        {
            // Uses ordinal, case-sensitive string comparison; throws if Title or the argument is
            // null.
            return Title.Equals(farmPermissionLevelInfo.Title);
        }

        public override bool Equals(object obj)
        {
            var other = obj as TenantPermissionLevelInfo;
            // False for null and for any object that is not a TenantPermissionLevelInfo.
            return other != null && Equals(other);
        }

        public override int GetHashCode()
        {
            return Title.GetHashCode();
        }
    }
}
