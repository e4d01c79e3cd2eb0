/*
 * Request shapes for removing access, marked for TypeScript generation: a BaseActionDTO carrying a
 * list of entries, each naming an object id, a principal type and id, a username and a list of
 * permission role ids.
 */
using TypeScriptGenerationAttribute = MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Notifier.DTO;

namespace MivaVex.SecurityManager.Application.DTOs
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class RemoveAccessDTO : BaseActionDTO
    {
        public List<RemoveAccesDetailsDTO> RemoveAccesDetailsDTO { get; set; }

    }

    [TypeScriptGenerationAttribute.TypeScript]
    public class RemoveAccesDetailsDTO
    {
        public int SpObjectId { get; set; }
        public PrincipalTypeEnum PrincipalType { get; set; }
        public int PrincipalId { get; set; }
        public string Username { get; set; }
        public List<int> PermissionRoleIds { get; set; }
    }
}
