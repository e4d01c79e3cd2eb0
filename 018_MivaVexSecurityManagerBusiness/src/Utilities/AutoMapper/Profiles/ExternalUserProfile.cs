using AutoMapper;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    /// <summary>
    /// The external users' maps; the external user views map through UserProfile, so this
    /// profile adds none of its own.
    /// </summary>
    public class ExternalUserProfile : Profile
    {
    }
}
