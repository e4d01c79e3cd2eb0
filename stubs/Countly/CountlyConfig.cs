// Stand-in for the Countly .NET SDK's CountlyConfig (the README names it).
namespace CountlySDK.Entities
{
    public class CountlyConfig
    {
        public string serverUrl;
        public string appKey;
        public string appVersion;
        public string developerProvidedDeviceID;
    }
}
