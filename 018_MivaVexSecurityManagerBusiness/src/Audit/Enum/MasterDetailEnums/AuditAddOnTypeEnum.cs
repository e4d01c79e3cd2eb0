namespace MivaVex.SecurityManager.Business.Audit.Enum.MasterDetailEnums
{
    /// <summary>
    /// The AddOnType of a Microsoft Teams add-on audit record.
    /// </summary>
    public enum AuditAddOnTypeEnum
    {
        Bot = 1,
        Connector = 2,
        Tab = 3
    }
}
