/*
 * Entry point that installs or uninstalls the service, runs it under the Windows service control
 * manager, or runs it in a console. Console mode starts each service by invoking ServiceBase's
 * protected OnStart through reflection. It then waits for a key press and invokes OnStop.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using System.Reflection;

namespace QuariRo.CML.WindowsService
{
    internal static class Program
    {
        static ServiceBase[] CreateServicesToRun()
        {            
            return new ServiceBase[] { new CMLService() };            
        }

        private static void Main(string[] args)
        {
            // A switch is recognised only as a single argument longer than one character that
            // starts with - or /. The rest is compared in lower case, so "/Install" and "-i" both
            // install. No arguments, or more than one, runs the service.
            if (args != null && 1 == args.Length && 1 < args[0].Length)
            {
                if ('-' == args[0][0] || '/' == args[0][0])
                {

                    switch (args[0].Substring(1).ToLower())
                    {
                        case "install":
                        case "i":
                            SelfInstaller.InstallService();
                            break;
                        case "uninstall":
                        case "u":
                            SelfInstaller.UninstallService();
                            break;
                        case "console":
                        case "c":
                            RunInteractive(CreateServicesToRun());
                            break;
                        // An unknown switch such as /x still runs the service normally.
                        default:
                            RunService();
                            break;
                    }
                    return;
                }
            }

            RunService();
        }

        private static void RunInteractive(ServiceBase[] servicesToRun)
        {
            Console.WriteLine("Services running in interactive mode.");
            Console.WriteLine();

            var onStartMethod = typeof(ServiceBase).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic);

            foreach (var service in servicesToRun)
            {
                Console.Write("Starting {0}...", service.ServiceName);
                // OnStart receives an empty argument array, as it would for a service started
                // without parameters.
                onStartMethod.Invoke(service, new object[] { new string[] { } });
                Console.Write("Started");
            }

            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine("Press any key to stop the services and end the process...");
            Console.ReadKey();
            Console.WriteLine();

            var onStopMethod = typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var service in servicesToRun)
            {
                Console.Write("Stopping {0}...", service.ServiceName);
                onStopMethod.Invoke(service, null);
                Console.WriteLine("Stopped");
            }

            Console.WriteLine("All services stopped.");
            // Keep the console alive for a second to allow the user to see the message.
            Thread.Sleep(1000);
        }

        private static void RunService()
        {
            // Without a user session, the process is run by the service control manager. An
            // interactive launch without a switch falls back to console mode.
            if (Environment.UserInteractive)
            {
                RunInteractive(CreateServicesToRun());
            }
            else
            {
                ServiceBase.Run(CreateServicesToRun());
            }
        }
    }
}
