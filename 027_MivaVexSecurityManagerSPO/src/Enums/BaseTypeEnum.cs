namespace MivaVex.SecurityManager.SPO.Enums
{
    /// <summary>
    /// Specifies the enumeration of list base types
    /// </summary>
    public enum BaseTypeEnum
    {
        /// <summary>
        /// Values follow the list base type numbering, so GenericList is 0 and Issue is 5;
        /// inserting a member shifts every later value.
        /// </summary>
        UnspecifiedBaseType = -1,
        GenericList,
        DocumentLibrary,
        Unused,
        DiscussionBoard,
        Survey,
        Issue
    }
}
