// Stand-in for the Countly .NET SDK's Segmentation (the README names it).
using System.Collections.Generic;

namespace CountlySDK.Entities
{
    public class Segmentation
    {
        public Dictionary<string, string> segmentation { get; } = new Dictionary<string, string>();

        public void Add(string Key, string Value)
        {
            segmentation[Key] = Value;
        }
    }
}
