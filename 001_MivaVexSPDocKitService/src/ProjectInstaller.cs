/*
 * Installs the executable as a Windows service under the LocalSystem account, stops it before
 * uninstall and starts it when the install commits. InitializeComponent builds the two installers
 * first, and the constructor then overwrites the designer's service name with the application's
 * abbreviated name. Errors while stopping or starting are written to the event log and swallowed,
 * so neither operation fails the install or uninstall.
 */
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using MivaVex.SPDocKit.Business.EventLog;
using MivaVex.SPDocKit.Business.Service;
using MivaVex.SPDocKit.Business;
using MivaVex.Common.WindowsEventLog;

namespace MivaVex.SPDocKit.Service
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
            
            // These assignments must follow InitializeComponent, which would otherwise leave
            // ServiceName at its designer value.
            serviceInstaller1.DisplayName = AppProperties.SnapshotServiceNameAbbreviated;
            serviceInstaller1.ServiceName = AppProperties.SnapshotServiceNameAbbreviated;
        }

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            base.OnBeforeInstall(savedState);
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
        }


        private bool IsUpgrade
        {
            // True when the installer context carries a non-empty OldProductCode parameter.
            get { return !string.IsNullOrEmpty(Context.Parameters["OldProductCode"]); }
        }

        /// <summary>
        ///     Stops the service before it is removed from the target machine
        /// </summary>
        /// <param name="savedState"></param>
        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            try
            {
                ServiceControllerHost host = new ServiceControllerHost();
                host.StopService(AppProperties.SnapshotServiceName);
            }
            catch (System.Exception ex)
            {
                // The exception is logged rather than rethrown, so the uninstall goes on even if
                // the service could not be stopped.
                using (var eventLogManager = new MivaVex.SPDocKit.Business.EventLog.EventLogManager())
                {
                    eventLogManager.WriteException(ex);
                }
            }
            base.OnBeforeUninstall(savedState);
        }

        /// <summary>
        ///     Will run if everything is OK
        /// </summary>
        /// <param name="savedState"></param>
        public override void Commit(IDictionary savedState)
        {
            // The service is started after a successful install. As in uninstall, errors are
            // only logged, so the commit is not failed by them.
            try
            {
                // Uses the name the constructor assigned, so the service is started under the same
                // name it was registered with.
                using (ServiceController controller = new ServiceController(serviceInstaller1.ServiceName))
                {
                    controller.Start();
                }
            }
            catch (System.Exception ex)
            {
                using (var eventLogManager = new MivaVex.SPDocKit.Business.EventLog.EventLogManager())
                {
                    eventLogManager.WriteException(ex);
                }
            }
            base.Commit(savedState);
        }
        #region Component Designer generated code

        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Contained components are released only when called with disposing true, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the process installer with the LocalSystem account and no credentials, and the
        /// service installer with a default name, then adds both to Installers.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new ServiceProcessInstaller();
            this.serviceInstaller1 = new ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.ServiceName = "SPDocKit Service";
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
        }

        #endregion
    }
}
