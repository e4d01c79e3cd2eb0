/*
 * Counts of messages, direct messages, calls and peer calls shared by one pair of users, as items
 * of the user collaboration overview report.
 */
namespace MivaVex.Point.Voyager
{
    public class UserCollaborationStats
    {
        public string FirstUserId { get; set; }
        public string FirstUsername { get; set; }
        public string SecondUserId { get; set; }
        public string SecondUsername { get; set; }
        public int TotalMessagesExchanged { get; set; }
        public int TotalDirectMessagesExchanged { get; set; }
        public int TotalCallsParticipatedIn { get; set; }
        public int TotalPeerCallsParticipatedIn { get; set; }
    }
}
