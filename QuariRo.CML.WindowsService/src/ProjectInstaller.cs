/*
 * Defines how the service is registered. RunInstaller(true) lets installer tools pick up this
 * class, which adds an automatically started service under LocalSystem. Username and Password stay
 * null because that account needs none.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace QuariRo.CML.WindowsService
{
	[RunInstaller(true)]
	public partial class ProjectInstaller : Installer
	{
        public ProjectInstaller()
		{
			var serviceInstaller = new ServiceInstaller() {
				Description = "Security Center event source, CML protocol",
				DisplayName = "C.Nord CML Event Source",
				ServiceName = "C.Nord CML Event Source",
				StartType = ServiceStartMode.Automatic
			};

			var processInstaller = new ServiceProcessInstaller {
				Account = ServiceAccount.LocalSystem,
				Username = null,
				Password = null
			};

			this.Installers.AddRange(new Installer[] { serviceInstaller, processInstaller });
		}
    }
}
