/*
 * Gathers guest settings into one plain object. Its members parallel the guest calling, meeting
 * and messaging configuration classes, with the edit and delete message flags named AllowGuest
 * instead of AllowUser.
 */
namespace MivaVex.SecurityManager.SPO.TeamTenantSettings
{
    public class GuestAccessSettings
    {
        public bool MakePrivateCalls { get; set; }
        public bool AllowIPVideo { get;  set; }
        public string ScreenSharingMode { get; set; }
        public bool AllowMeetNow { get;  set; }
        public bool AllowGuestEditMessages { get; set; }
        public bool AllowGuestDeleteMessages { get; set; }
        public bool AllowUserChat { get; set; }
        public bool AllowGiphy { get; set; }
        public string GiphyRatingType { get; set; }
        public bool AllowMemes { get;  set; }
        public bool AllowStickers { get;  set; }
        

    }
}
