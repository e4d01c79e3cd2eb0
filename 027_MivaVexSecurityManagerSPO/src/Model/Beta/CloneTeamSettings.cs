/*
 * Plain string settings, with no JSON attributes or validation, that CloneTeam carries in its
 * TeamSettings property.
 */
namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    public class CloneTeamSettings
    {
        public string DisplayName { get; set; }

        public string MailNickname { get; set; }

        public string Description { get; set; }

        public string PartsToClone { get; set; }

        public string Visibility { get; set; }


    }
}
