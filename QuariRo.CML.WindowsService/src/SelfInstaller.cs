/*
 * Installs or uninstalls the service from its own executable by passing the assembly path to
 * ManagedInstallerClass.InstallHelper, which runs the assembly's installer classes. Both methods
 * log the outcome and return false on any exception instead of rethrowing.
 */
using QuariRo.Common.Logging;
using System;
using System.Configuration.Install;
using System.Reflection;

namespace QuariRo.CML.WindowsService
{
    public static class SelfInstaller
    {
        static readonly AndromedaLogger logger = new AndromedaLogger("CMLWindowsService");

        static readonly string m_exeName = Assembly.GetExecutingAssembly().Location;

        public static bool InstallService()
        {
            try
            {
                ManagedInstallerClass.InstallHelper(new string[] { m_exeName });
                logger.Info("Служба успешно установлена");

                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        public static bool UninstallService()
        {
            try
            {
                // The /u argument before the path makes InstallHelper uninstall rather than
                // install.
                ManagedInstallerClass.InstallHelper(new string[] { "/u", m_exeName });
                logger.Info("Служба успешно удалена");

                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }
    }
}
