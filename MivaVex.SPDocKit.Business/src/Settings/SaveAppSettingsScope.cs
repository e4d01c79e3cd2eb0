using System;
using System.Threading;

namespace MivaVex.SPDocKit.Business.Settings
{
    /// <summary>
    /// Held while settings are changed and saved, so that the programs sharing the settings file
    /// do not save over each other.
    /// </summary>
    public class SaveAppSettingsScope : IDisposable
    {
        private readonly Mutex _mutex;

        public SaveAppSettingsScope()
        {
            _mutex = new Mutex(false, AppProperties.ApplicationNameAbbreviated + "AppSettingsSave");
            try
            {
                _mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                // Its last holder ended without releasing it; it is now held here.
            }
        }

        public void Dispose()
        {
            _mutex.ReleaseMutex();
            _mutex.Dispose();
        }
    }
}
