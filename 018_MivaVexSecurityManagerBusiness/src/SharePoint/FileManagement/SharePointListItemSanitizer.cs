/*
 * Removes from a folder or file name every character in the platform's invalid file-name and path
 * sets and in a fixed extra list, keeping the other characters in order; for example "a#b?.txt"
 * becomes "ab.txt".
 */
using System.IO;
using System.Linq;

namespace MivaVex.SecurityManager.Business.SharePoint.FileManagement
{
    public static class SharePointListItemSanitizer
    {
        private static char[] getInvalidCharacters()
        {
	        return Path.GetInvalidFileNameChars().Union(Path.GetInvalidPathChars())
		        .Union(new System.Collections.Generic.List<char>
		        {
			        '%', '#', '*', ':',
			        '<',
			        '>', '?', '/', '|',
			        '&',
			        '~'
		        }).ToArray();
        }

        public static string SanitizeFolderOrFileName(string name)
        {
            // The character set is rebuilt on each call, and each character is removed wherever it
            // occurs.
            foreach (var forbiddenChar in getInvalidCharacters())
            {
                name = name.Replace(forbiddenChar.ToString(), "");
            }
            return name;
        }
    }
}
