namespace MivaVex.SecurityManager.Base.Enums
{
    public enum LicensePlanEnum
    {
        Unknown = 0,
        E1 = 1,
        E3 = 2,
        E5 = 3,
        AADP1 = 4,
        AADPD2 = 5,
        A1 = 6,
        A3 = 7,
        A5 = 8,
        F1 = 9,
        OfficeF3 = 10,
        MicrosoftF3 = 11,

        // Names other parts use for the members above: each stands for the same value.
        AAD_P1 = AADP1,
        AAD_P2 = AADPD2,
        AADP2 = AADPD2,
        None = Unknown,
        STAFF = A1,
        ST = A3,
        ST_P2 = A5,
        Frontline = MicrosoftF3,
        M365F3 = MicrosoftF3,
        K1 = OfficeF3,
        O365F3 = OfficeF3
    }
}
