using System;
using System.Linq;
using System.Reflection;

namespace MivaVex.Point.Domain.SeedWork
{
    /// <summary>
    /// Class-based enumeration. Two values are equal when they are of the same type and share the
    /// same Id; the name is for display.
    /// </summary>
    public abstract class Enumeration
    {
        public int Id { get; }
        public string Name { get; }

        protected Enumeration(int id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Finds the value of T with the given Id among T's public static properties and fields.
        /// </summary>
        public static T FromValue<T>(int value) where T : Enumeration
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly;

            var all = typeof(T).GetProperties(flags).Where(p => p.PropertyType == typeof(T)).Select(p => p.GetValue(null))
                .Concat(typeof(T).GetFields(flags).Where(f => f.FieldType == typeof(T)).Select(f => f.GetValue(null)))
                .Cast<T>();

            var match = all.FirstOrDefault(x => x.Id == value);
            if (match == null)
                throw new InvalidOperationException($"'{value}' is not a valid value for {typeof(T).Name}");

            return match;
        }

        public override bool Equals(object obj)
        {
            return obj is Enumeration other && other.GetType() == GetType() && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
