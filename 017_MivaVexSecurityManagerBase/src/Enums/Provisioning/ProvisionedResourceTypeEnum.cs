/*
 * The single member MicrosoftTeam is 0, so it is also the default value.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Provisioning
{
    public enum ProvisionedResourceTypeEnum
    {
        MicrosoftTeam
    }
}
