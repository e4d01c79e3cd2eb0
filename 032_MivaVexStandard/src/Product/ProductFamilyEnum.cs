namespace MivaVex.Standard.Product
{
    /// <summary>
    /// The maker's product families, each with its own public licence parameters.
    /// </summary>
    public enum ProductFamilyEnum
    {
        SPDocKit,
        SQLDocKit,
        TSL,
        GovKitO365,
        SMTK,
        RDGM,
        MivaVex,
        Shell,
        Insights,
        SSM,
        // The security manager asks for its parameters as SMC; they are the SSM ones.
        SMC = SSM,
        MivaVexPoint,
        MivaVexSense,
        MivaVexTrace
    }
}
