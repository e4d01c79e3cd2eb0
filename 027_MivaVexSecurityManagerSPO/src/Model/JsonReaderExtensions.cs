/*
 * Advances a Json.NET reader to the next property named in a list; it stays put if already on one
 * and returns false when input ends.
 */
using System.Linq;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.SPO.Model
{
    public static class JsonReaderExtensions
    {
        public static bool ReadToProperty(this JsonReader reader, params string[] propertyNames)
        {
            //JToken.Path doesn't work always, so this is an alternative
            while (reader.TokenType != JsonToken.PropertyName || !propertyNames.Any(x => x.Equals(reader.Value)))
            {
                if (!reader.Read())
                    return false;
            }

            return true;
        }
    }
}
