/*
 * Bus command announcing a settings change; SettingsUpdateHandler recalculates point roles only
 * when the flag, false by default, is true.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.Application.Bus
{
    public class SettingsUpdateCommand: ServiceBusCommand
    {
        public bool PointSecuritySettingsUpdated { get; set; }

        public SettingsUpdateCommand(bool pointSecuritySettingsUpdated = false)
        {
            PointSecuritySettingsUpdated = pointSecuritySettingsUpdated;
        }
        public override string Name => "SettingsUpdateCommand";
    }
}
