/*
 * Entity record pairing a principal with a removal action type, target text and action database
 * id; unlike UserAccessChangedEntityDTO it takes an index, passed last to EntityDTO.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.UserActions
{
    [TypeScript]
    public class UserRemovedEntityDTO : EntityDTO
    {
        public string ActionTarget { get; set; }
        public RemoveUserActionTypeEnum ActionType { get; set; }
        public int ActionDatabaseId { get; set; }

        public UserRemovedEntityDTO(int principalId, string displayName, RemoveUserActionTypeEnum actionType, string actionTarget, int actionDatabaseId, int index) : base(principalId, displayName, index)
        {
            ActionTarget = actionTarget;
            ActionType = actionType;
            ActionDatabaseId = actionDatabaseId;
        }
    }
}
