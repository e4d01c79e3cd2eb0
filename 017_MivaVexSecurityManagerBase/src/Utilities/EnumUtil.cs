/*
 * Enum reflection helpers that list all values of an enum or read a DataAnnotations RangeAttribute
 * on an enum member, either to render the range as text or to test a number against it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public static class EnumUtil
    {
        public static IEnumerable<T> GetValues<T>()
        {
            // A non-enum T makes Enum.GetValues throw ArgumentException.
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Gets RangeAttribute from the specified enumeration value
        /// </summary>
        private static RangeAttribute getRangeAttribute<T>(T enumerationValue) where T : struct
        {
            var enumType = enumerationValue.GetType();

            if (!enumType.IsEnum)
            {
                throw new System.ArgumentException("EnumerationValue must be of Enum type", "enumerationValue");
            }

            //Tries to find a RangeAttribute for the enumeration value
            var memInfo = enumType.GetMember(enumerationValue.ToString());
            // GetMember looks up the value's name, so a value with no named member, such as a bare
            // number or a flag combination, finds nothing and yields null.
            if (memInfo != null && memInfo.Length > 0)
            {
                var _attribs = memInfo[0].GetCustomAttributes(typeof(RangeAttribute), false);
                if (_attribs != null && _attribs.Length > 0)
                {
                    //Return the range string
                    return _attribs[0] as RangeAttribute;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets Description from Range Attribute
        /// </summary>
        public static string GetRangeAttributeDescription<T>(this T enumerationValue, string separator = "-") where T : struct
        {
            var rangeAttribute = getRangeAttribute(enumerationValue);

            if (rangeAttribute != null)
            {
                // Bounds are cast to int, so only integer ranges fit. Range(int.MinValue, 10)
                // gives "≤10", Range(50, int.MaxValue) gives "50≥", Range(10, 20) gives "10-20"
                // with the default separator, and no attribute gives "".
                if ((int)rangeAttribute.Minimum == int.MinValue)
                {
                    return string.Format(format: "≤{0}", rangeAttribute.Maximum);
                }
                else if ((int)rangeAttribute.Maximum == int.MaxValue)
                {
                    return string.Format(format: "{0}≥", rangeAttribute.Minimum);
                }
                else
                {
                    return string.Format(format: "{0}{1}{2}", rangeAttribute.Minimum, separator, rangeAttribute.Maximum);
                }
            }
            return "";
        }

        public static bool IsValueInAnnottatedRange<T>(this T enumerationValue, int value) where T : struct
        {
            var rangeAttribute = getRangeAttribute(enumerationValue) as RangeAttribute;
            if (rangeAttribute != null)
                return !(((int)rangeAttribute.Maximum < value) || value < (int)rangeAttribute.Minimum);
            else
                throw new Exception("Only supported for values with RangeAttribute");
        }
    }
}
