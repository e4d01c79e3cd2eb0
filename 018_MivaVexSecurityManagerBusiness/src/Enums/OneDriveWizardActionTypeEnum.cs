/*
 * OneDrive wizard choices numbered 0–2, with Skip as 0 and so the default.
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    public enum OneDriveWizardActionTypeEnum
    {
        Skip = 0,
        Connect = 1,
        RemoveRightsAndRemoveFromApp = 2,
    }
}
