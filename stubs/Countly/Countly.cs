// Stand-in for the Countly .NET SDK's Countly client (the README names it).
using CountlySDK.CountlyCommon;

namespace CountlySDK
{
    public class Countly : CountlyBase
    {
        public static Countly Instance { get; } = new Countly();
    }
}
