namespace MivaVex.SecurityManager.SPO.Model.JSON
{
    /// <summary>
    /// Schema of a SharePoint search answer for list items; ClientList names it under the alias
    /// ListItemSearchResultSchema.
    /// </summary>
    public class SearchResultSchema
    {
    }
}
