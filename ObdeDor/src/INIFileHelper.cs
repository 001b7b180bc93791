using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ObdeDor
{
    /// <summary>
    /// INI文件读写, as the Windows profile calls do: a null key deletes the section, a null value
    /// deletes the key.
    /// </summary>
    public class INIFileHelper
    {
        private readonly string path;

        public INIFileHelper(string iniPath)
        {
            path = iniPath;
        }

        public string IniReadValue(string section, string key)
        {
            foreach (var line in Section(Read(), section).Skip(1))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && line.Substring(0, eq).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(eq + 1).Trim();
            }
            return "";
        }

        public void IniWriteValue(string section, string key, string value)
        {
            List<string> lines = Read();
            List<string> found = Section(lines, section);
            int start = found.Count == 0 ? -1 : lines.IndexOf(found[0]);
            if (key == null)
            {
                if (start >= 0) lines.RemoveRange(start, found.Count);
            }
            else
            {
                int at = found.FindIndex(1, l => l.Contains("=") && l.Substring(0, l.IndexOf('=')).Trim().Equals(key, StringComparison.OrdinalIgnoreCase));
                if (at > 0) lines.RemoveAt(start + at);
                if (value != null)
                {
                    if (start < 0)
                    {
                        lines.Add("[" + section + "]");
                        lines.Add(key + "=" + value);
                    }
                    else
                    {
                        lines.Insert(at > 0 ? start + at : start + found.Count, key + "=" + value);
                    }
                }
            }
            File.WriteAllLines(path, lines, new UTF8Encoding(false));
        }

        private List<string> Read()
        {
            return File.Exists(path) ? File.ReadAllLines(path, Encoding.UTF8).ToList() : new List<string>();
        }

        /// <summary>
        /// The section's header line and its lines up to the next section (none when missing).
        /// </summary>
        private static List<string> Section(List<string> lines, string section)
        {
            int start = lines.FindIndex(l => l.Trim().Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase));
            if (start < 0) return new List<string>();
            int end = lines.FindIndex(start + 1, l => l.TrimStart().StartsWith("["));
            return lines.GetRange(start, (end < 0 ? lines.Count : end) - start);
        }
    }
}
