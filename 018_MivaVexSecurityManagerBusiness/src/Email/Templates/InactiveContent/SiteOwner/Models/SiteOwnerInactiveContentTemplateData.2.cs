/*
 * Holds the text, links and hide flags for the site owner inactive content email, along with a set
 * of customization options. The constructor gives CustomizationOptions a fresh instance, so it is
 * not null unless reassigned.
 */
namespace MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.SiteOwner.Models
{
    public class SiteOwnerInactiveContentTemplateData
    {
        public string EmailTitle { get; set; }
        public string FirstParagraph { get; set; }

        public string SiteOwnerDisplayName { get; set; }
        public string SiteOwnerEmail { get; set; }

        public string InactiveItemName { get; set; }
        public string InactiveItemType { get; set; }
        public int InactiveContentThreshold { get; set; }

        public string InactiveResourceIconURL { get; set; }

        public string InactiveContentDetailsLink { get; set; }
        public string KeepActionLink { get; set; }
        public string ArchiveActionLink { get; set; }
        public string DeleteActionLink { get; set; }

        /// <summary>
        /// These flags default to false, so all three actions show unless a flag is set.
        /// </summary>
        public bool HideKeepAction { get; set; }
        public bool HideArchiveAction { get; set; }
        public bool HideDeleteAction { get; set; }

        public SiteOwnerInactiveContentEmailCustomizationOptions CustomizationOptions { get; set; }

        public SiteOwnerInactiveContentTemplateData()
        {
            CustomizationOptions = new SiteOwnerInactiveContentEmailCustomizationOptions();
        }
    }
}
