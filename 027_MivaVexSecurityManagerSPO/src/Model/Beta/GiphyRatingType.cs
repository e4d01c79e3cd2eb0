/*
 * Giphy content rating, Moderate (0) or Strict (1), serialized through the Microsoft.Graph
 * EnumConverter.
 */
using Microsoft.Graph;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// Giphy Rating definition
    /// </summary>
    [JsonConverter(typeof(EnumConverter))]
    public enum GiphyRatingType
    {
        Moderate,

        Strict
    }
}
