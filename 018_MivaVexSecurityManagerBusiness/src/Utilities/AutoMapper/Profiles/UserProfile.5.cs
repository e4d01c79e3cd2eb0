using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Approvals;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    public partial class UserProfile : Profile
    {
    }
}
