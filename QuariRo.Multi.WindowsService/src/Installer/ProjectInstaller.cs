/*
 * Registers the service with Windows installer tools, which find this class through RunInstaller.
 * The constructor adds an automatic-start service entry and a process installer that runs it under
 * LocalSystem; it does not call the designer's InitializeComponent, so those designer settings are
 * not added.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace QuariRo.Multi.WindowsService.Installer
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : System.Configuration.Install.Installer
    {
        public ProjectInstaller()
        {
            // ServiceName matches the name MultiService sets in its own InitializeComponent.
            ServiceInstaller serviceInstaller = new ServiceInstaller
            {
                Description = "Security Center Multi event source",
                DisplayName = "C.Nord Multi Event Source",
                ServiceName = "C.Nord Multi Event Source",
                StartType = ServiceStartMode.Automatic
            };

            ServiceProcessInstaller serviceProcessInstaller = new ServiceProcessInstaller
            {
                Account = ServiceAccount.LocalSystem,
                Username = null,
                Password = null,
            };
            Installers.AddRange(new System.Configuration.Install.Installer[] { serviceInstaller, serviceProcessInstaller });
        }
    }
}
