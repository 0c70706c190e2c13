/*
 * Reads, writes and deletes single key=value lines of an .ini style file. Each call rereads the
 * whole file, and each change writes every line back, so comments and other keys survive. A
 * section runs from its [name] line to the next line starting with '[' or to the end of the file.
 * Section and key names match without regard to case. A missing file reads as empty and is created
 * by the first Write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DataFlex
{
    // reads and writes the keys of an .ini style file (.sws, Config.ws), keeping its other lines
    public class IniFile
    {
        private readonly string path;

        public IniFile(string iniPath)
        {
            path = iniPath;
        }

        /// <summary>
        /// Returns the text after the first '=' with spaces trimmed, or an empty string when the
        /// file, section or key is missing, so an absent key and an empty value look alike.
        /// </summary>
        public string Read(string key, string section)
        {
            List<string> lines = ReadLines();
            int i = FindKey(lines, key, section);
            if (i < 0)
            {
                return string.Empty;
            }
            return lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
        }

        public void Write(string key, string value, string section)
        {
            List<string> lines = ReadLines();
            int i = FindKey(lines, key, section);
            if (i >= 0)
            {
                lines[i] = key + "=" + value;
            }
            else
            {
                int s = FindSection(lines, section);
                if (s < 0)
                {
                    // A missing section is appended at the end of the file.
                    lines.Add("[" + section + "]");
                    s = lines.Count - 1;
                }

                // after the last line of the section
                int end = s + 1;
                while (end < lines.Count && !lines[end].TrimStart().StartsWith("["))
                {
                    end++;
                }
                // Steps back over blank lines so the key lands after the section's last entry.
                // Example: for [A], x=1, a blank line and [B], the scan stops at index 3 and steps
                // back to insert at 2.
                while (end > s + 1 && lines[end - 1].Trim().Length == 0)
                {
                    end--;
                }
                lines.Insert(end, key + "=" + value);
            }
            File.WriteAllLines(path, lines);
        }

        public void DeleteKey(string key, string section)
        {
            List<string> lines = ReadLines();
            int i = FindKey(lines, key, section);
            if (i >= 0)
            {
                lines.RemoveAt(i);
                File.WriteAllLines(path, lines);
            }
        }

        private List<string> ReadLines()
        {
            return File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
        }

        private static int FindSection(List<string> lines, string section)
        {
            return lines.FindIndex(l => l.Trim().Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase));
        }

        private static int FindKey(List<string> lines, string key, string section)
        {
            int s = FindSection(lines, section);
            // Starts after the header and stops at the next one; with no section, s is -1 and the
            // s >= 0 test ends the loop at once. A line with no '=' or a leading '=' is never a
            // key.
            for (int i = s + 1; s >= 0 && i < lines.Count && !lines[i].TrimStart().StartsWith("["); i++)
            {
                int eq = lines[i].IndexOf('=');
                if (eq > 0 && lines[i].Substring(0, eq).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
