namespace MivaVex.SPDocKit.Business
{
    /// <summary>
    /// Draws the images that show a schedule.
    /// </summary>
    public interface IScheduleImageFactory
    {
    }
}
