/*
 * Shared reader of Andromeda.ini in the program's base directory, giving the [EvMan] host and port
 * and the [DB] connection string, each reread from disk on every call.
 */
using System;
using System.IO;

namespace QuariRo.Common.AndromedaConfig
{
    /// <summary>
    /// Andromeda.ini beside the program: the event manager's address and the A28 database.
    /// </summary>
    public class AndromedaIniFile
    {
        public const string FILE_NAME = "Andromeda.ini";

        private static readonly AndromedaIniFile instance = new AndromedaIniFile();

        private readonly IniFile iniFile = new IniFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FILE_NAME));

        public static AndromedaIniFile Instance => instance;

        public IniFile GetIniFile() => iniFile;

        public string GetEvManHost() => iniFile.IniReadValue("EvMan", "Host", "127.0.0.1");

        /// <summary>
        /// No Port key gives 0, while a value that is not an integer makes int.Parse throw
        /// FormatException.
        /// </summary>
        public int GetEvManPort() => int.Parse(iniFile.IniReadValue("EvMan", "Port", "0"));

        public string GetDBConnectionString() => iniFile.IniReadValue("DB", "ConnectionString", "");
    }
}
