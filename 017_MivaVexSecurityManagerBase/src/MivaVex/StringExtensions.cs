namespace MivaVex
{
    /// <summary>
    /// String helpers in the MivaVex namespace, separate from the System.StringExtensions class.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Returns a string with maximum length maxLength
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            // Null or empty strings are returned unchanged.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // A negative maxLength makes Substring throw.
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// Checks if the string is a valid absolute http/https url
        /// </summary>
        public static bool IsUrl(this string value)
        {
            return System.Uri.TryCreate(value, System.UriKind.Absolute, out System.Uri uri)
                && (uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Get ordinal string from number. Ex: from 1 to 1st
        /// </summary>
        public static string GetOrdinalStringFromNumber(this int number)
        {
            // The suffix is attached to the full number, while the checks use only its last two
            // digits.
            string suffix = number.ToString();
            // Zero and negative numbers get no suffix.
            if (number < 1)
                return suffix;

            number %= 100;
            // 11, 12 and 13 (and 111, 112 and so on) take "th" even though they end in 1, 2 or 3.
            if ((number >= 11) && (number <= 13))
                return suffix + "th";

            switch (number % 10)
            {
                case 1:
                    return suffix + "st";
                case 2:
                    return suffix + "nd";
                case 3:
                    return suffix + "rd";
                default:
                    return suffix + "th";
            }
        }

        /// <summary>
        /// Convert the first character of the input string to it's lower case version
        /// </summary>
        public static string FirstLetterToLowerInvariant(this string input)
        {
            // Throws on an empty string.
            return char.ToLowerInvariant(input[0]) + input.Substring(1);
        }
    }
}
