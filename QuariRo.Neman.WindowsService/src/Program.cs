using System;
using System.Reflection;
using System.ServiceProcess;
using QuariRo.Neman.WindowsService.Installer;

namespace QuariRo.Neman.WindowsService
{
    /// <summary>
    /// Entry point, as in QuariRo.CML.WindowsService and QuariRo.Multi.WindowsService: -install/-i, -uninstall/-u, -console/-c; anything else runs
    /// as a service (interactively when started from a console).
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string flag = args != null && args.Length == 1 && args[0].Length > 1 && (args[0][0] == '-' || args[0][0] == '/')
                ? args[0].Substring(1).ToLower() : null;
            var services = new ServiceBase[] { new NemanEventSourceWindowsService() };
            if (flag == "install" || flag == "i")
                SelfInstaller.InstallService();
            else if (flag == "uninstall" || flag == "u")
                SelfInstaller.UninstallService();
            else if (flag == "console" || flag == "c" || Environment.UserInteractive)
                RunInteractive(services);
            else
                ServiceBase.Run(services);
        }

        /// <summary>
        /// Calls the protected OnStart, waits for Enter, then calls OnStop.
        /// </summary>
        static void RunInteractive(ServiceBase[] servicesToRun)
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            foreach (ServiceBase service in servicesToRun)
                typeof(ServiceBase).GetMethod("OnStart", flags).Invoke(service, new object[] { new string[] { } });
            Console.WriteLine("Service started. Press <Enter> to stop service.");
            Console.ReadLine();
            foreach (ServiceBase service in servicesToRun)
                typeof(ServiceBase).GetMethod("OnStop", flags).Invoke(service, null);
        }
    }
}
