/*
 * Holds the Teams settings for one connected unified group: a web URL, an archived flag, fifteen
 * boolean switches for member, guest, messaging and fun features, and one text rating. The class
 * has no logic, so values are read and written directly through its properties.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class MicrosoftTeamsSetting
    {
        public int ConnectedUnifiedGroupID { get; set; }
        public string WebURL { get; set; }
        public bool IsArchived { get; set; }
        public bool MemberAllowCreateUpdateChannel { get; set; }
        public bool MemberAllowDeleteChannels { get; set; }
        public bool MemberAllowAddRemoveApps { get; set; }
        public bool MemberAllowCreateUpdateRemoveTabs { get; set; }
        public bool MemberAllowCreateUpdateRemoveConnectors { get; set; }
        public bool GuestAllowCreateUpdateChannels { get; set; }
        public bool GuestAllowDeleteChannels { get; set; }
        public bool MessagingAllowUserEditMessages { get; set; }
        public bool MessagingAllowUserDeleteMessages { get; set; }
        public bool MessagingAllowOwnerDeleteMessages { get; set; }
        public bool MessagingAllowTeamMentions { get; set; }
        public bool MessagingAllowChannelMention { get; set; }
        public bool FunAllowGiphy { get; set; }
        /// <summary>
        /// This is a string, not an enum, so any text can be stored here, and nothing in this class
        /// ties it to FunAllowGiphy.
        /// </summary>
        public string FunGiphyContentRating { get; set; }
        public bool FunAllowStickersAndMemes { get; set; }
        public bool FunAllowCustomMemes { get; set; }
    
        /// <summary>
        /// This is virtual so Entity Framework can lazy-load the group through a proxy. On an
        /// instance built with new, it stays null until something assigns it.
        /// </summary>
        public virtual ConnectedUnifiedGroup ConnectedUnifiedGroup { get; set; }
    }
}
