/*
 * Display fields of a channel: name, description, email and web URL, all plain strings.
 */
namespace MivaVex.SecurityManager.Base.DTO
{
    public class ChannelDisplayDTO
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string Email { get; set; }
        public string WebUrl { get; set; }
    }
}
