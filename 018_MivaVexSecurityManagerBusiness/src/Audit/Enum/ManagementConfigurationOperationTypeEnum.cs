namespace MivaVex.SecurityManager.Business.Audit.Enum
{
    /// <summary>
    /// The kind of an audited operation in the management configuration.
    /// </summary>
    public enum ManagementConfigurationOperationTypeEnum
    {
        Security = 0,
        Reporting = 1,
        AuditReportSharePointObjects = 2,
        Exchange = 3,
        SpecialEvent = 4,
        UserLogon = 5,
        Retention = 6
    }
}
