namespace MivaVex.SecurityManager.Business.Audit.Enum.MasterDetailEnums
{
    /// <summary>
    /// The RecordType of an Office 365 Management Activity API audit record.
    /// </summary>
    public enum AuditRecordTypeEnum
    {
        ExchangeAdmin = 1,
        ExchangeItem = 2,
        ExchangeItemGroup = 3,
        SharePoint = 4,
        SharePointFileOperation = 6,
        OneDrive = 7,
        AzureActiveDirectory = 8,
        AzureActiveDirectoryAccountLogon = 9,
        DataCenterSecurityCmdlet = 10,
        ComplianceDLPSharePoint = 11,
        ComplianceDLPExchange = 13,
        SharePointSharingOperation = 14,
        AzureActiveDirectoryStsLogon = 15,
        MicrosoftTeams = 25,
        MicrosoftTeamsAddOns = 26,
        MicrosoftTeamsSettingsOperation = 27,
        SharePointListOperation = 36,
        SharePointCommentOperation = 37,
        SharePointListItemOperation = 54,
        SharePointContentTypeOperation = 55,
        SharePointFieldOperation = 56,
        MicrosoftTeamsAdmin = 57
    }
}
