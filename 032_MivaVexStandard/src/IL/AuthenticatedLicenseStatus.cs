/*
 * Licence validation outcomes; Unvalidated is zero, so it is the default.
 */
namespace MivaVex.Standard.IL
{
    public enum AuthenticatedLicenseStatus
    {
        Unvalidated,
        Valid,
        InvalidSignature,
        InvalidProduct,
        InvalidComputer
    }
}
