namespace MivaVex.SecurityManager.Business.Audit.Query.Enum
{
    /// <summary>
    /// The logical operator that joins the values of a queryable collection; its name is written
    /// into the query as it stands.
    /// </summary>
    public enum ListQueryOperatorEnum
    {
        OR = 0,
        AND = 1
    }
}
