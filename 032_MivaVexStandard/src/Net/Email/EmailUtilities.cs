using System.IO;
using System.Linq;

namespace MivaVex.Standard.Net.Email
{
    public static class EmailUtilities
    {
        /// <summary>
        /// Makes a report name fit to name the file sent with an email: characters a file name may
        /// not hold become underscores and outer blanks are dropped.
        /// </summary>
        public static string FormatReportsCaption(string reportName)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string((reportName ?? "").Select(c => invalid.Contains(c) ? '_' : c).ToArray()).Trim();
        }
    }
}
