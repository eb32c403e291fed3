/*
 * Reads and writes single key=value entries of an ini text file, rereading the whole file on each
 * call and rewriting it whole on a write. Both methods take the section from trimmed "[name]"
 * lines and let IsKey match section and key ignoring case, so keys above the first header match no
 * section.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace QuariRo.Common.AndromedaConfig
{
    /// <summary>
    /// Ini file of "[section]" and "key=value" lines. Every call reads the file again, so a change
    /// made by another program is seen at once.
    /// </summary>
    public class IniFile
    {
        public string Path { get; }

        public IniFile(string path)
        {
            Path = path;
        }

        public string IniReadValue(string section, string key, string defaultValue)
        {
            // With no file every read gives its default; the file is created only by a write.
            if (!File.Exists(Path))
                return defaultValue;
            string current = null;
            foreach (string line in File.ReadAllLines(Path))
            {
                string text = line.Trim();
                // The first matching key wins, and its value is everything after the first '=',
                // trimmed, so "a = b=c" gives "b=c".
                if (text.StartsWith("[") && text.EndsWith("]"))
                    current = text.Substring(1, text.Length - 2).Trim();
                else if (IsKey(text, current, section, key))
                    return text.Substring(text.IndexOf('=') + 1).Trim();
            }
            return defaultValue;
        }

        public void IniWriteValue(string section, string key, string value)
        {
            var lines = new List<string>(File.Exists(Path) ? File.ReadAllLines(Path) : new string[0]);
            string current = null;
            // Set just past the last non-blank line seen in the wanted section, so a new key joins
            // it instead of following blank lines or the next header.
            int sectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                    current = text.Substring(1, text.Length - 2).Trim();
                else if (IsKey(text, current, section, key))
                {
                    lines[i] = key + "=" + value;
                    File.WriteAllLines(Path, lines);
                    return;
                }
                if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase) && text.Length > 0)
                    sectionEnd = i + 1;
            }
            // With the section absent, its header is appended at the end of the file and the key
            // goes right after it.
            if (sectionEnd < 0)
            {
                lines.Add("[" + section + "]");
                sectionEnd = lines.Count;
            }
            lines.Insert(sectionEnd, key + "=" + value);
            File.WriteAllLines(Path, lines);
        }

        private static bool IsKey(string text, string current, string section, string key)
        {
            int eq = text.IndexOf('=');
            return eq > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                && string.Equals(text.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase);
        }
    }
}
