/*
 * Numbers list base types from -1 to 5 without labels; because UnspecifiedBaseType is -1, the
 * default value 0 reads as GenericList.
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    /// <summary>
    /// Base type enum
    /// https://msdn.microsoft.com/en-us/library/office/microsoft.sharepoint.client.basetype.aspx
    /// </summary>
    public enum BaseTypeEnum
    {
        UnspecifiedBaseType = -1,
        GenericList = 0,
        DocumentLibrary = 1,
        Unused = 2,
        DiscussionBoard = 3,
        Survey = 4,
        Issue = 5,
    }

    
}
