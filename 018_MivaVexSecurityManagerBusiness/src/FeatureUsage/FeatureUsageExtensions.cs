namespace MivaVex.SecurityManager.Business.FeatureUsage
{
    /// <summary>
    /// Turns counts into ranges, so feature usage segments group similar installations.
    /// </summary>
    public static class FeatureUsageExtensions
    {
        public enum RangeGranulationTypeEnum
        {
            Small,
            Big
        }

        private static readonly int[] _smallBounds = { 0, 5, 10, 25, 50, 100, 250, 500, 1000 };
        private static readonly int[] _bigBounds = { 0, 100, 500, 1000, 5000, 10000, 50000, 100000 };

        /// <summary>
        /// The range the value falls in, e.g. "0", "1-5", "6-10" ... and "1000+" for Small.
        /// </summary>
        public static string GetRange(this int value, RangeGranulationTypeEnum granulation = RangeGranulationTypeEnum.Small)
        {
            var bounds = granulation == RangeGranulationTypeEnum.Big ? _bigBounds : _smallBounds;
            if (value <= bounds[0])
            {
                return bounds[0].ToString();
            }
            for (int i = 1; i < bounds.Length; i++)
            {
                if (value <= bounds[i])
                {
                    return $"{bounds[i - 1] + 1}-{bounds[i]}";
                }
            }
            return $"{bounds[bounds.Length - 1]}+";
        }
    }
}
