/*
 * Row describing a channel: its object id string, owning group id, name, description, email and
 * web URL.
 */
namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class MicrosoftTeamsChannelEntry
    {
        public string ChannelObjectID { get; set; }

        public int GroupID { get; set; }
        
        public string ChannelName { get; set; }
        
        public string ChannelDescription { get; set; }
        
        public string Email { get; set; }
        
        public string WebUrl { get; set; }
    }
}
