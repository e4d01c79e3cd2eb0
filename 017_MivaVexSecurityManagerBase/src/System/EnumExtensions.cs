using System.ComponentModel;

namespace System
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the member's Description attribute; null for a null value, a value that
        /// names no single member, or a member without the attribute.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            if (value == null)
                return null;

            var field = value.GetType().GetField(value.ToString());
            if (field == null)
                return null;

            var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute?.Description;
        }
    }
}
