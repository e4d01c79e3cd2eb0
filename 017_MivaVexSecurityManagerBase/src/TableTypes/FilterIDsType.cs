/*
 * Single-column row type holding an integer id, with value equality on that id. CopyToTable in the
 * permissions base builds one of these per database id. Equals, GetHashCode and the operators all
 * agree, so instances compare by ID with == and work as keys in sets and dictionaries.
 */
using System;

namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class FilterIDsType : IEquatable<FilterIDsType>
    {
        public int ID { get; set; }

        public FilterIDsType(int id)
        {
            ID = id;
        }

        public bool Equals(FilterIDsType other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return ID == other.ID;
        }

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

            // The runtime types must match exactly, so an instance of a derived type never equals
            // a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((FilterIDsType)obj);
        }

        public override int GetHashCode()
        {
            // The id itself is the hash, so equal ids always hash alike.
            return ID;
        }

        public static bool operator ==(FilterIDsType left, FilterIDsType right)
        {
            // The two-argument object.Equals handles nulls first (two nulls are equal, one null is
            // not) and then calls the Equals override.
            return Equals(left, right);
        }

        public static bool operator !=(FilterIDsType left, FilterIDsType right)
        {
            return !Equals(left, right);
        }
    }
}
