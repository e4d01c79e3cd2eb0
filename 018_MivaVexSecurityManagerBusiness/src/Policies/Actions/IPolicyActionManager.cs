/*
 * Contract for running one kind of policy action, either as a user-triggered action or as a
 * backend action, with both taking the same action DTO.
 */
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Policies.Actions;

namespace MivaVex.SecurityManager.Business.Policies.Actions
{
    public interface IPolicyActionManager<TActionDTO> where TActionDTO : PolicyBaseActionDTO
    {
        Task ExecuteUserAction(TActionDTO actionInfo);
        Task ExecuteBackendAction(TActionDTO actionInfo);
    }
}
