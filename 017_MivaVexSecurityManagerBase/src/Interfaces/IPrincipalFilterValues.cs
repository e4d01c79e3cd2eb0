/*
 * Principal filter flags; AccountEnabled and IsLicensed are nullable and can be left unset, unlike
 * the other two.
 */
namespace MivaVex.SecurityManager.Base.Interfaces
{
    public interface IPrincipalFilterValues
    {
        bool? AccountEnabled { get; set; }
        bool ExternalUser { get; set; }
        bool IsDeleted { get; set; }
        bool? IsLicensed { get; set; }
    }
}
