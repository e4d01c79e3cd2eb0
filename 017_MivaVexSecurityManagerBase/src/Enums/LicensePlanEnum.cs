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
        MicrosoftF3 = 11
    }
}
