/*
 * Shared reader of Andlocale.ini in the program's base directory: replacement texts come from
 * [Strings] and the language from [Locale], reread from disk on every call.
 */
using System;
using System.IO;

namespace QuariRo.Common.AndromedaConfig
{
    /// <summary>
    /// Andlocale.ini beside the program: the language and the texts that replace the defaults.
    /// </summary>
    public class AndlocaleIniFile
    {
        public const string FILE_NAME = "Andlocale.ini";

        private static readonly AndlocaleIniFile instance = new AndlocaleIniFile();

        private readonly IniFile iniFile = new IniFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FILE_NAME));

        public static AndlocaleIniFile Instance => instance;

        public string ReadValue(string key, string defaultValue) => iniFile.IniReadValue("Strings", key, defaultValue);

        /// <summary>
        /// A missing file or Language key counts as "ru", and the match ignores case, so "RU" is
        /// Russian too.
        /// </summary>
        public bool IsRussianLanguage() =>
            string.Equals(iniFile.IniReadValue("Locale", "Language", "ru"), "ru", StringComparison.OrdinalIgnoreCase);
    }
}
