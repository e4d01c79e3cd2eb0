namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup
{
    /// <summary>
    /// Group-only data of a group list row; IsTeam is null when not known.
    /// </summary>
    public class GroupListAdditionalData
    {
        public bool? IsTeam { get; set; }
    }
}
