/*
 * String keys for Teams entries in a template property bag; each constant name carries a Teams_
 * prefix that its string value lacks, so the stored key is the value text alone.
 */
namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;

public static class PropertyBagKeys
{
    /// <summary>
    /// Each manager-of-requester include key, for member and for owner, has a matching fallback key
    /// below it.
    /// </summary>
    public const string Teams_IncludeManagerOfRequesterAsMember = "includeManagerOfRequesterAsMember";
    public const string Teams_ManagerOfRequesterAsMemberFallback = "managerOfRequesterAsMemberFallback";
    public const string Teams_IncludeManagerOfRequesterAsOwner = "includeManagerOfRequesterAsOwner";
    public const string Teams_ManagerOfRequesterAsOwnerFallback = "managerOfRequesterAsOwnerFallback";
    public const string Teams_IncludeRequesterAsMember = "includeRequesterAsMember";
    public const string Teams_IncludeRequesterAsOwner = "includeRequesterAsOwner";
    public const string Teams_Members = "members";
    public const string Teams_Owners = "owners";
    public const string Teams_Privacy = "privacy";
    /// <summary>
    /// The key text is showWorkspaceInOutlook, unlike the constant name, so entries must be matched
    /// on this value rather than on the name.
    /// </summary>
    public const string Teams_ShowInOutlookAdressList = "showWorkspaceInOutlook";
    public const string Teams_TemplateId = "msTemplateId";
}
