/*
 * Describes one Teams channel of a connected unified group: its channel object id as a string,
 * name, description, mail address, web URL, optional privacy code, optional folder Guid and last
 * activity time.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class MicrosoftTeamsChannel
    {
        public int ID { get; set; }
        public int ConnectedUnifiedGroupID { get; set; }
        public string ChannelObjectID { get; set; }
        public string ChannelName { get; set; }
        public string ChannelDescription { get; set; }
        public string Email { get; set; }
        public string WebUrl { get; set; }
        public int? Privacy { get; set; }
        public Guid? FolderSpID { get; set; }
        /// <summary>
        /// Optional link to a connected site collection, kept separately from the group link in
        /// ConnectedUnifiedGroupID.
        /// </summary>
        public int? ConnectedSiteID { get; set; }
        public DateTime? LastActivity { get; set; }

        public virtual ConnectedSiteCollection ConnectedSiteCollection { get; set; }
        public virtual ConnectedUnifiedGroup ConnectedUnifiedGroup { get; set; }
    }
}
