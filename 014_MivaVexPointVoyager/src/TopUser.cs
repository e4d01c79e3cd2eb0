/*
 * A username and its hit count in a top-user ranking.
 */
namespace MivaVex.Point.Voyager
{
    public class TopUser
    {
        public string Username { get; set; }
        public int Hits { get; set; }
    }
}
