namespace MivaVex.Standard.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// string.Format with the string as the format, so "{0} of {1}".FormatWith(1, 2) is "1 of 2".
        /// </summary>
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
