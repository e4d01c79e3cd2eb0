/*
 * Request listing the integer ids of SharePoint groups to delete from sites; inherits
 * BaseActionDTO.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class DeleteSharePointGroupsDTO: BaseActionDTO
    {
        public List<int> SharePointGroupsToDeleteFromSites { get; set; }
    }
}
