// Stand-in for the Countly .NET SDK's CountlyEvent (the README names it).
namespace CountlySDK.Entities
{
    public class CountlyEvent
    {
        public CountlyEvent(string Key, int Count, double? Sum, Segmentation Segmentation)
        {
            this.Key = Key;
            this.Count = Count;
            this.Sum = Sum;
            this.Segmentation = Segmentation;
        }

        public string Key { get; }

        public int Count { get; }

        public double? Sum { get; }

        public Segmentation Segmentation { get; }
    }
}
