/*
 * Pairs a principal id with a short MFA status code.
 */
namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class PrincipalMFASettings
    {
        public int PrincipalID { get; set; }
        public short MFAStatus { get; set; }
    }
}
