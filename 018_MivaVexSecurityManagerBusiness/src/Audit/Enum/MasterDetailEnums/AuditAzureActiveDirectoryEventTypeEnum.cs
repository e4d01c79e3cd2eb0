namespace MivaVex.SecurityManager.Business.Audit.Enum.MasterDetailEnums
{
    /// <summary>
    /// The AzureActiveDirectoryEventType of an Azure Active Directory audit record.
    /// </summary>
    public enum AuditAzureActiveDirectoryEventTypeEnum
    {
        AccountLogon = 0,
        AzureApplicationAuditEvent = 1
    }
}
