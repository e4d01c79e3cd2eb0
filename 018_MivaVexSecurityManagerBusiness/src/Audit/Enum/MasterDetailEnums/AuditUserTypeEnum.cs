namespace MivaVex.SecurityManager.Business.Audit.Enum.MasterDetailEnums
{
    /// <summary>
    /// The UserType of an Office 365 Management Activity API audit record.
    /// </summary>
    public enum AuditUserTypeEnum
    {
        Regular = 0,
        Reserved = 1,
        Admin = 2,
        DcAdmin = 3,
        System = 4,
        Application = 5,
        ServicePrincipal = 6,
        CustomPolicy = 7,
        SystemPolicy = 8
    }
}
