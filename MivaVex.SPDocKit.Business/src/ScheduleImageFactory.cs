/*
 * Keeps the last registered schedule image factory as Default, which is null until one registers.
 */
namespace MivaVex.SPDocKit.Business
{
    public static class ScheduleImageFactory
    {
        public static IScheduleImageFactory Default { get; private set; }

        public static void RegisterDefaultImageFactory(IScheduleImageFactory factory)
        {
            Default = factory;
        }
    }
}
