/*
 * Installs or removes the running executable as a Windows service by handing its own assembly path
 * to ManagedInstallerClass.InstallHelper, which runs the installer components in that assembly.
 * Both methods log the outcome and report success as a boolean.
 */
using System;
using System.Configuration.Install;
using System.Reflection;
using QuariRo.Common.Logging;

namespace QuariRo.Multi.WindowsService.Installer
{
    public static class SelfInstaller
    {
        // The path to the service executable.
        private static readonly string m_exeName = Assembly.GetExecutingAssembly().Location;

        private static readonly AndromedaLogger logger = new AndromedaLogger("QuariRoMultiEventSourceService");

        public static bool InstallService()
        {
            try
            {
                ManagedInstallerClass.InstallHelper(new string[] { m_exeName });
                logger.Info("Служба успешно установлена");
                return true;
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed, so callers only see false.
                logger.Error(exception);
                return false;
            }
        }

        public static bool UninstallService()
        {
            try
            {
                // The "/u" switch puts InstallHelper into uninstall mode for the same assembly.
                ManagedInstallerClass.InstallHelper(new string[] { "/u", m_exeName });
                logger.Info("Служба успешно удалена");
                return true;
            }
            catch (Exception exception)
            {
                logger.Error(exception);
                return false;
            }
        }
    }
}
