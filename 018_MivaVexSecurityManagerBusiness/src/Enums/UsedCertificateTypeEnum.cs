/*
 * Tells regular (0) from self-signed (1) certificates; regular is the default.
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    public enum UsedCertificateTypeEnum
    {
        RegularCertificate = 0,
        SelfSignedCertificate = 1
    }
} 
