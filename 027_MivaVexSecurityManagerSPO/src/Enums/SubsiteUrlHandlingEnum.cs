/*
 * Choices for subsite URLs: fail site object creation or ignore safeguards.
 */
namespace MivaVex.SecurityManager.SPO.Enums
{
    public enum SubsiteUrlHandlingEnum
    {
        FailSiteObjectCreation,
        IgnoreSubSiteUrlSafeguards
    }
}
