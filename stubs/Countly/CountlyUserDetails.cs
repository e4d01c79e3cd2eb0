// Stand-in for the Countly .NET SDK's CountlyUserDetails (the README names it). ToString gives
// the details as the JSON the SDK sends.
using System.Collections.Generic;
using System.Threading.Tasks;
using CountlySDK.CountlyCommon;
using Newtonsoft.Json;

namespace CountlySDK.Entities
{
    public class CountlyUserDetails
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("organization")]
        public string Organization { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("custom")]
        public Dictionary<string, string> Custom { get; } = new Dictionary<string, string>();

        /// <summary>The details as last saved while a session was open.</summary>
        [JsonIgnore]
        public string Saved { get; private set; }

        /// <summary>Saves the details as they are now; false when no session is open.</summary>
        public Task<bool> Save()
        {
            if (!CountlyBase.IsSessionActive)
            {
                return Task.FromResult(false);
            }
            Saved = ToString();
            return Task.FromResult(true);
        }

        public override string ToString()
        {
            lock (Custom)
            {
                return JsonConvert.SerializeObject(this);
            }
        }
    }
}
