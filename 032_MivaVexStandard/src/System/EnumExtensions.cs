using System.ComponentModel;
using System.Reflection;

namespace System
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the value's [Description], or its name when it has none. A value that is no
        /// single member (combined flags) gives its ToString form.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            if (value == null)
            {
                return null;
            }

            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute description = field?.GetCustomAttribute<DescriptionAttribute>();

            return description?.Description ?? value.ToString();
        }
    }
}
