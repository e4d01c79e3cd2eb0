using System.Collections.Generic;
using MivaVex.SecurityManager.SPO.Enums;

namespace MivaVex.SecurityManager.SPO.Model
{
    /// <summary>
    /// A permission level of a web: its id, name, description, the base permissions it grants
    /// and what kind of role it is.
    /// </summary>
    public abstract class SPDocKitRoleDefinition
    {
        public abstract int ID { get; }

        /// <summary>
        /// The base permissions as one mask, each permission adding 2^value.
        /// </summary>
        public abstract long BasePermissionsId { get; }

        public abstract string Name { get; }

        public abstract string Description { get; }

        public abstract bool IsGuestRole { get; }

        public abstract bool IsWebOnlyLimitedAccessRole { get; }

        public abstract bool IsSystemRole { get; }

        public abstract IEnumerable<PermissionTypesEnum> BasePermissions { get; }

        public abstract bool IsAdminRole { get; }
    }
}
