/*
 * Installs or removes the running executable as a Windows service by passing its own path to the
 * .NET managed installer, logging the outcome and returning success as a boolean instead of
 * throwing.
 */
using System;
using System.Configuration.Install;
using System.Reflection;
using QuariRo.Common.Logging;

namespace QuariRo.Neman.WindowsService.Installer {
	/// <summary>
	/// Класс самоинсталлирующейся службы.
	/// </summary>
	public static class SelfInstaller {
		private static readonly AndromedaLogger logger = new AndromedaLogger ("NemanEventSourceService");
		/// <summary>
		/// The path comes from the executing assembly, so both methods act on the file running this
		/// code.
		/// </summary>
		private static readonly string m_exeName = Assembly.GetExecutingAssembly ().Location;

		/// <summary>
		/// Установить самого себя как службу
		/// </summary>
		public static bool InstallService () {
			try {
				ManagedInstallerClass.InstallHelper (new[] { m_exeName });
				logger.Info ("Служба успешно установлена");
				return true;
			}
			catch (Exception ex) {
				logger.Error (ex);
				return false;
			}
		}


		/// <summary>
		/// Удалить самого себя из списка служб.
		/// </summary>
		public static bool UninstallService () {
			try {
				// The "/u" switch makes InstallHelper uninstall that same assembly.
				ManagedInstallerClass.InstallHelper (new[] { "/u", m_exeName });
				logger.Info ("Служба успешно удалена");
				return true;
			}
			catch (Exception ex) {
				logger.Error (ex);
				return false;
			}
		}
	}
}
