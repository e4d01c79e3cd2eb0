namespace MivaVex.Point.Voyager.Dtos
{
    /// <summary>
    /// Private and public messages are counted separately; a user's total is their sum.
    /// </summary>
    public class UserMessageCounts
    {
        /// <summary>
        /// The user name.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Number of private chat messages.
        /// </summary>
        public int PrivateMessages { get; set; }

        /// <summary>
        /// Number of public channel messages.
        /// </summary>
        public int PublicMessages { get; set; }
    }
}
