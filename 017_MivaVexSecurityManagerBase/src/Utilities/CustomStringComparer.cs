/*
 * Compares strings through two private delegates fixed at construction; UrlComparer, the only way
 * to get an instance, pairs the CompareUrls extension with a hash of the lowercased,
 * end-slash-trimmed text.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public class CustomStringComparer : IEqualityComparer<string>
    {        
        private readonly EqualityComparer _equals;
        private readonly HashCodeGenerator _getHashCode;

        /// <summary>
        /// Each read builds a new instance.
        /// </summary>
        public static CustomStringComparer UrlComparer =>
            new CustomStringComparer(getUrlCompareEquals, getUrlCompareHashCode);

        private CustomStringComparer(EqualityComparer equals, HashCodeGenerator getHashCode)
        {
            _equals = equals;
            _getHashCode = getHashCode;
        }

        public bool Equals(string x, string y)
        {
            return _equals(x, y);
        }

        public int GetHashCode(string obj)
        {
            return _getHashCode(obj);
        }

        private static int getUrlCompareHashCode(string obj)
        {
            return obj.ToLower().TrimEnd('/').GetHashCode();
        } 

        private static bool getUrlCompareEquals(string x, string y)
        {
            return x.CompareUrls(y);
        }

        #region Delegates
        private delegate bool EqualityComparer(string x, string y);
        private delegate int HashCodeGenerator(string obj);
        #endregion Delegates
    }
}
