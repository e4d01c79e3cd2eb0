/*
 * Entity record of an access change on a principal, holding the action type, target text and
 * action database id; the constructor takes no index and always passes 0 to EntityDTO.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.UserActions
{
    [TypeScript]
    public class UserAccessChangedEntityDTO : EntityDTO
    {
        public string ActionTarget { get; set; }
        public RemoveAccessActionTypeEnum ActionType { get; set; }
        public int ActionDatabaseId { get; set; }

        public UserAccessChangedEntityDTO(int principalId, string displayName, RemoveAccessActionTypeEnum actionType, string actionTarget, int actionDatabaseId) : base(principalId, displayName, 0)
        {
            ActionTarget = actionTarget;
            ActionType = actionType;
            ActionDatabaseId = actionDatabaseId;
        }
    }
}
