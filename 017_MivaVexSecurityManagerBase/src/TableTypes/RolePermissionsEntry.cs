/*
 * Role-permission pair with value equality on both ids. There is no == overload, so == still
 * compares references.
 */
namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class RolePermissionsEntry
    {
        public int RoleID { get; set; }

        public int PermissionTypeID { get; set; }

        public override bool Equals(object obj)
        {
            // The type pattern rejects null and unrelated types but accepts derived instances.
            return obj is RolePermissionsEntry entry &&
                   RoleID == entry.RoleID &&
                   PermissionTypeID == entry.PermissionTypeID;
        }

        public override int GetHashCode()
        {
            // Starts from a fixed seed and, for each id, multiplies by a constant and adds the
            // id's hash, so both fields affect the result.
            int hashCode = 1246367483;
            hashCode = hashCode * -1521134295 + RoleID.GetHashCode();
            hashCode = hashCode * -1521134295 + PermissionTypeID.GetHashCode();
            return hashCode;
        }
    }
}
