namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy
{
    /// <summary>
    /// Identity is PrincipalID only: two nodes with different parents are equal, so a hash set
    /// keeps one node per principal.
    /// </summary>
    public class PrincipalWithHierarchyInfo : PrincipalInfo
    {
        public int? ParentID { get; set; }
        public int RootParentID { get; set; }

        /// <summary>
        /// Null is never equal; the same instance short-circuits before the id compare.
        /// </summary>
        public bool Equals(PrincipalWithHierarchyInfo other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return PrincipalID == other.PrincipalID;
        }

        /// <summary>
        /// Determines whether two objects are equal
        /// </summary>
        /// <param name="obj">the other object</param>
        /// <returns>true if the specified object equals this instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact type check, so a derived instance never equals a base one even with the same
            // id.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((PrincipalWithHierarchyInfo)obj);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>a hash code</returns>
        public override int GetHashCode()
        {
            // The id itself is the hash, consistent with Equals comparing only PrincipalID; a
            // changed id breaks lookups in hashed sets.
            return PrincipalID;
        }

        /// <summary>
        /// Determines whether two objects of this instance are equal
        /// </summary>
        /// <param name="left">the first object</param>
        /// <param name="right">the second object</param>
        /// <returns>returns true if both are equal</returns>
        public static bool operator ==(PrincipalWithHierarchyInfo left, PrincipalWithHierarchyInfo right)
        {
            // Calls object.Equals(a, b), which handles nulls and then the override, so two nulls
            // are equal and avoids recursing into this operator.
            return Equals(left, right);
        }

        /// <summary>
        /// Determines whether two objects of this instance are not equal
        /// </summary>
        /// <param name="left">the first object</param>
        /// <param name="right">the second object</param>
        /// <returns>returns true if both are not equal</returns>
        public static bool operator !=(PrincipalWithHierarchyInfo left, PrincipalWithHierarchyInfo right)
        {
            return !Equals(left, right);
        }
    }
}
