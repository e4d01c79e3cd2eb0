using MivaVex.SPDocKit.Business.Utilities.Synchronization;

namespace MivaVex.SPDocKit.Business.Settings
{
    /// <summary>
    /// Held while settings are changed and saved, so that the programs sharing the settings file
    /// do not save over each other.
    /// </summary>
    public class SaveAppSettingsScope : NamedMutexScope
    {
        public SaveAppSettingsScope() : base(AppProperties.ApplicationNameAbbreviated + "AppSettingsSave")
        {
        }
    }
}
