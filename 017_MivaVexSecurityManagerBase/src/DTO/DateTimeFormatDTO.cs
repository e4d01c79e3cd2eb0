/*
 * Holds four format strings: the long and short forms of date and of time.
 */
namespace MivaVex.SecurityManager.Base.DTO
{
    public class DateTimeFormatDTO
    {
        public string LongDate { get; set; }
        public string LongTime { get; set; }
        public string ShortDate { get; set; }
        public string ShortTime { get; set; }
    }
}
