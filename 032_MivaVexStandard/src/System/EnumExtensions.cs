using System.ComponentModel;
using System.Reflection;

namespace System
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the value's [Description], or null when it has none (callers fall back on
        /// their own text).
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            if (value == null)
            {
                return null;
            }

            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute description = field?.GetCustomAttribute<DescriptionAttribute>();

            return description?.Description;
        }
    }
}
