/*
 * Lets a report class declare the permission flags it needs and whether the user must hold any or
 * all of them. CanAccessReport hands the user's flags, the required flags and the operation to a
 * static helper, which switches on the operation.
 */
using System;

using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Reports.Utilities.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ReportSecurityAttribute : Attribute
    {
        public PointRBSBasePermissionsEnum RequiredPermissions { get; }
        public PointRBSBasePermissionsOperationEnum PermissionsOperation { get; }


        /// <summary>
        /// The single-argument form defaults to HasAny, so holding any one of the required flags is
        /// enough.
        /// </summary>
        public ReportSecurityAttribute(PointRBSBasePermissionsEnum requiredPermissions)
        {
            RequiredPermissions = requiredPermissions;
            PermissionsOperation = PointRBSBasePermissionsOperationEnum.HasAny;
        }

        public ReportSecurityAttribute(PointRBSBasePermissionsEnum requiredPermissions, PointRBSBasePermissionsOperationEnum permissionsOperation)
        {
            RequiredPermissions = requiredPermissions;
            PermissionsOperation = permissionsOperation;
        }

        public bool CanAccessReport(PointRBSBasePermissionsEnum userPermissions)
        {
            return BasePermissionsOperationsFunctions.CanAccessReport(userPermissions, RequiredPermissions, PermissionsOperation);
        }
    }

    internal static class BasePermissionsOperationsFunctions
    {
        internal static bool CanAccessReport(PointRBSBasePermissionsEnum userPermissions, PointRBSBasePermissionsEnum requiredPermissions, PointRBSBasePermissionsOperationEnum permissionsOperation)
        {
            // Any operation value other than HasAll or HasAny denies access.
            switch (permissionsOperation)
            {
                case PointRBSBasePermissionsOperationEnum.HasAll:
                    return hasAllPermissions(userPermissions, requiredPermissions);

                case PointRBSBasePermissionsOperationEnum.HasAny:
                    return hasAnyPermissions(userPermissions, requiredPermissions);

                default:
                    return false;
            }
        }
        /// <summary>
        /// HasFlag is true only when every bit set in required is also set in the user's flags. For
        /// flags valued 1 and 2, required 3 with user 1 gives false here and true in
        /// hasAnyPermissions. A required value of 0 passes for every user.
        /// </summary>
        private static bool hasAllPermissions(PointRBSBasePermissionsEnum userPermissions, PointRBSBasePermissionsEnum requiredPermissions) => userPermissions.HasFlag(requiredPermissions);

        /// <summary>
        /// A required value of 0 never matches here, so HasAny with no required flags always
        /// denies.
        /// </summary>
        private static bool hasAnyPermissions(PointRBSBasePermissionsEnum userPermissions, PointRBSBasePermissionsEnum requiredPermissions) => (userPermissions & requiredPermissions) != 0;
    }
}
