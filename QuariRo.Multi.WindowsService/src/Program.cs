/*
 * Entry point that chooses between installing, uninstalling, running in a console, or running
 * under the service control manager. A single argument that starts with '-' or '/' and names a
 * known flag selects install, uninstall or console mode. Any other arguments fall through to
 * RunService, which still runs interactively when there is a user session. Interactive runs call
 * the protected OnStart and then OnStop through reflection, waiting for Enter in between.
 */
using System;
using System.Threading;
using System.Reflection;
using System.ServiceProcess;
using QuariRo.Multi.WindowsService.Installer;

namespace QuariRo.Multi.WindowsService
{
  static class Program
  {
    static void Main(string[] args)
    {
        // Если указан аргумент, не являющийся именем службы, обработать его
        if (args != null
            && args.Length == 1
            && args[0].Length > 1
            && (args[0][0] == '-' || args[0][0] == '/')
            && (string.Compare(args[0].Substring(1).ToLower(), "install") == 0
                || string.Compare(args[0].Substring(1).ToLower(), "i") == 0
                || string.Compare(args[0].Substring(1).ToLower(), "uninstall") == 0
                || string.Compare(args[0].Substring(1).ToLower(), "u") == 0
                || string.Compare(args[0].Substring(1).ToLower(), "console") == 0
                || string.Compare(args[0].Substring(1).ToLower(), "c") == 0))
        {
            // Lower-casing makes flags case-insensitive, so "/Install" and "-I" both reach the
            // install case.
            string flag = args[0].Substring(1).ToLower();
            switch (flag)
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
                    ServiceBase[] ServicesToRunConsole = new ServiceBase[]
                    {
                        new MultiService()
                    };
                    RunInteractive(ServicesToRunConsole);
                    break;
            }
            
           // Returning here keeps a handled flag from also starting the service.
           return;
        }
      RunService();
    }

    /// <summary>
    /// Run services in interactive mode.
    /// </summary>
    /// <param name="servicesToRun"></param>
    static void RunInteractive(ServiceBase[] servicesToRun)
    {
      Console.WriteLine("The service is running in interactive mode.");
      Console.WriteLine("-----");

      // OnStart is protected, so it needs a non-public lookup; invoking it on a MultiService
      // instance dispatches to its override.
      MethodInfo onStartMethod = typeof(ServiceBase).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic);

      foreach (ServiceBase service in servicesToRun)
      {
        Console.Write("{0} starts... ", service.ServiceName);
        // An empty string array stands in for the start parameters the control manager would pass.
        onStartMethod.Invoke(service, new object[] { new string[] { } });
        Console.WriteLine("Service started");
      }
      Console.WriteLine("-----");
      Console.WriteLine("Press <Enter> to stop service.");
      // Blocks until Enter, keeping the services running in the meantime.
      Console.ReadLine();
      Console.WriteLine("-----");

      MethodInfo onStopMethod = typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic);
      foreach (ServiceBase service in servicesToRun)
      {
        Console.Write("{0} stops...", service.ServiceName);
        // OnStop takes no parameters, so no argument array is passed.
        onStopMethod.Invoke(service, null);
        Console.WriteLine("Service stopped");
      }
      Thread.Sleep(1000);
    }

    /// <summary>
    /// Run the service. Either in interactive or in service's mode, depending on Environment.UserInteractive.
    /// </summary>
    static void RunService()
    {
      ServiceBase[] ServicesToRun = new ServiceBase[] 
                                    { 
                                        new MultiService() 
                                    };
      // This is true when the executable is launched from a user session, for example from a
      // command prompt with no flag, and false when the service control manager starts it.
      if (Environment.UserInteractive)
      {
        RunInteractive(ServicesToRun);
      }
      else
      {
        // Hands the services to the control manager and blocks until they stop.
        ServiceBase.Run(ServicesToRun);
      }
    }
  }
}
