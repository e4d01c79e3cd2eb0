/*
 * Site user deserialized from JSON: ID, login, title, email, AadObjectId, guest and admin flags;
 * PrincipalType is kept as a raw integer.
 */
namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon
{
    public interface IDeserializedSiteUser
    {
        int Id { get; }

        string LoginName { get; }

        string Title { get; }

        int PrincipalType { get; }

        IDeserializedAadObjectId AadObjectId { get; }

        string Email { get; }

        bool IsEmailAuthenticationGuestUser { get; }

        bool IsShareByEmailGuestUser { get; }

        bool IsSiteAdmin { get; }
    }
}
