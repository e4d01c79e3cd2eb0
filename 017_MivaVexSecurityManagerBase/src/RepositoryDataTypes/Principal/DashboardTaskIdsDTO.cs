namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    /// <summary>
    /// Ids of the tasks shown on a user's dashboard. Callers name the type only, no member yet.
    /// </summary>
    public class DashboardTaskIdsDTO
    {
    }
}
