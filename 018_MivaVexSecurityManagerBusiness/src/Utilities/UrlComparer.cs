/*
 * Tells whether two values hold the same absolute URL, ignoring letter case and trailing slashes,
 * and returns false on null, DBNull or any value that cannot be parsed.
 */
using System;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public class UrlComparer
    {
        public static bool CompareUrls(object url1, object url2)
        {
            if (url1 == null || url2 == null)
            {
                return false;
            }
            else if (url1 == DBNull.Value || url2 == DBNull.Value)
            {
                return false;
            }
            else
            {
                try
                {
                    var uri1 = new Uri(((string)url1).ToLower().TrimEnd('/'));
                    var uri2 = new Uri(((string)url2).ToLower().TrimEnd('/'));
                    if (uri1 == uri2)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }
    }
}
