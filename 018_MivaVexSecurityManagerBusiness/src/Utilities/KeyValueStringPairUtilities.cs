using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public static class KeyValueStringPairUtilities
    {
        /// <summary>
        /// {0} is the key; the value may be single-quoted or run up to ';' or the end of the text.
        /// Group 4 holds the value.
        /// </summary>
        private const string _regexString = @"(\b{0})\s*=\s*(?:(')|())(.+?)(?(2)('))(?(3)(;|$))";

        /// <summary>
        /// The argument order comes first: the first argument matching any of the keys wins. The
        /// key is inserted into the pattern without escaping.
        /// </summary>
        public static string GetArgument(string[] arguments, params string[] parameters)
        {
            foreach (string argument in arguments)
            {
                foreach (string parameter in parameters)
                {
                    MatchCollection parameterMatch = Regex.Matches(argument, string.Format(_regexString, parameter), RegexOptions.IgnoreCase);
                    if (parameterMatch.Count != 0)
                    {
                        // For "Server = 'abc' ;" this returns "abc".
                        return (parameterMatch[0].Groups[4].Value).Trim();
                    }
                }

            }
            // An empty string means no key matched.
            return string.Empty;
        }

        /// <summary>
        /// Parses the other parameters and excludes the given <paramref name="parametersToExclude"/>.
        /// </summary>
        /// <param name="connectionStringArguments">The connection string arguments.</param>
        /// <param name="parametersToExclude">The parameters to exclude.</param>
        /// <returns>
        /// All the other parameters as key-value pairs resembling the values of the <paramref name="connectionStringArguments"/> parameter,
        /// except those given in the <paramref name="parametersToExclude"/> parameter. If there are no other parameters, returns an empty string.
        /// </returns>
        public static string GetOtherParameters(string[] connectionStringArguments, params  string[] parametersToExclude)
        {

            return string.Join(";", connectionStringArguments
                    .Where(connectionStringArgument =>
                        !parametersToExclude.Any(s => connectionStringArgument.Contains(s + "="))
                    ).Select(x => x.Trim())
                    .ToArray());
        }

        public static string GetArgument(string arguments, char[] delimiters, params string[] parameters)
        {
            // Empty pieces from doubled delimiters are dropped before matching.
            return GetArgument(arguments.Split(delimiters, StringSplitOptions.RemoveEmptyEntries), parameters);
        }

        public static T GetArgument<T>(string[] arguments, params string[] parameters)
        {
            foreach (string argument in arguments)
            {
                foreach (string parameter in parameters)
                {
                    MatchCollection parameterMatch = Regex.Matches(argument, string.Format(_regexString, parameter), RegexOptions.IgnoreCase);
                    if (parameterMatch.Count != 0)
                    {

                        // Uses the current culture for conversion; a value that cannot convert
                        // throws instead of returning the default.
                        return (T)Convert.ChangeType(parameterMatch[0].Groups[4].Value.Trim(), typeof(T));
                    }
                }

            }
            // When nothing matches this returns default(T), for example 0 or null, which cannot be
            // told apart from a real value equal to it.
            return default(T);
        }

        public static T GetArgument<T>(string arguments, char[] delimiters, params string[] parameters)
        {
            return GetArgument<T>(arguments.Split(delimiters, StringSplitOptions.RemoveEmptyEntries), parameters);
        }
    }
}
