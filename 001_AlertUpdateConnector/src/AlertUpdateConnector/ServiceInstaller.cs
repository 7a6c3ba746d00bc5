/*
 * Registers the service with Windows when an installer tool runs the classes marked with
 * RunInstaller, as an automatically started service named Alert Update Connector that runs as
 * LocalSystem.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace AlertUpdateConnector
{
    [RunInstaller(true)]
    public class ServiceInstaller : Installer
    {
        private System.ServiceProcess.ServiceInstaller    serviceInstaller;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public ServiceInstaller() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// LocalSystem needs no credentials, which is why the user name and password are left null.
        /// </summary>
        private void InitializeComponent() 
        {
            this.serviceInstaller = new System.ServiceProcess.ServiceInstaller();
            this.serviceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();

            // 
            // serviceInstaller
            // 
            this.serviceInstaller.DisplayName = "Alert Update Connector";
            this.serviceInstaller.ServiceName = "Alert Update Connector";
            this.serviceInstaller.Description = "Alert Update Connector";
            this.serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

            // 
            // serviceProcessInstaller
            // 
            this.serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller.Password = null;
            this.serviceProcessInstaller.Username = null;
            // 
            // ServiceInstaller
            // 
            this.Installers.Add(this.serviceProcessInstaller);
            this.Installers.Add(this.serviceInstaller); 
        }
    }
}
