/*
 * Resolves "$Resources:" references to strings through retriever functions registered per
 * collection name, and passes any other string through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public static class StringResourceHandler
    {
        private static Dictionary<string, Func<string, string>> _resourceRetrieverFuncDict;

        static StringResourceHandler()
        {
            _resourceRetrieverFuncDict = new Dictionary<string, Func<string, string>>();
            // The empty name is the default collection used when a reference has no comma; both it
            // and "Business" start out mapped to AppResources.GetString.
            SetResourceRetriever("", AppResources.GetString);
            SetResourceRetriever("Business", AppResources.GetString);
        }
        public static void SetResourceRetriever(string collection, Func<string, string> resourceRetrieverFunc)
        {
            // Registering under an existing name replaces its retriever.
            _resourceRetrieverFuncDict[collection] = resourceRetrieverFunc;
        }
        public static string GetValue(string resourceString)
        {
            if (resourceString.StartsWith("$Resources:"))
            {
                //$Resources:<resourceKey> or  $Resources:<collectionName>,<resourceKey>
                var collectionName = "";
                // Removes the 11-character "$Resources:" prefix. E.g. "$Resources:Business, Title"
                // splits at the first comma into collection "Business" and key "Title";
                // "$Resources:Title" uses collection "" and key "Title".
                var resourceKey = resourceString.Substring(11).Trim();
                int index = resourceKey.IndexOf(',');
                if (index != -1)
                {
                    collectionName = resourceKey.Substring(0, index).Trim();
                    resourceKey = resourceKey.Substring(index + 1).Trim();
                }

                // An unregistered collection name throws ArgumentException instead of returning
                // the input.
                if (!_resourceRetrieverFuncDict.ContainsKey(collectionName))
                {
                    throw new ArgumentException(string.Format("resource collection {0} not registered", collectionName));
                }
                var resourceRetriever = _resourceRetrieverFuncDict[collectionName];
                return resourceRetriever(resourceKey);
            }
            else
            {
                return resourceString;
            }
        }
    }
}
