/*
 * Action request that carries the alert instances to insert or update, built on BaseActionDTO.
 */
using MivaVex.SecurityManager.Base.Notifier.DTO;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO.Alerts
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class InsertOrUpdateAlertInstancesDTO : BaseActionDTO
    {
        public List<ManageAlertInstanceDTO> ChangedAlertInstances { get; set; }
    }
}
