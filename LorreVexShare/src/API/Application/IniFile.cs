/*
 * Loads an INI profile into an ordered list of sections, each keeping its raw lines, lets single
 * keys be set, and writes the sections back in the same order. Read and SetConfig both find
 * sections through GetSection, which appends a missing one, so a new section is written after all
 * the sections that were read. Lines other than headers are kept verbatim unless SetConfig
 * replaces them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace LorreVex.Share.API.Application
{
    /// <summary>
    /// A Windows INI profile: [SECTION] headers and key=value lines. Sections and keys match
    /// without regard to case; the order of lines and comments is kept when written back.
    /// </summary>
    public class IniFile
    {
        private class Section
        {
            public string Name;
            public List<string> Lines = new List<string>();
        }

        /// <summary>
        /// Index 0 is the nameless section: lines ahead of the first header, written back with no
        /// header line.
        /// </summary>
        private readonly List<Section> _sections = new List<Section> { new Section { Name = null } };

        public void Read(string path, Encoding encoding)
        {
            var current = _sections[0];
            foreach (var line in File.ReadAllLines(path, encoding))
            {
                var trimmed = line.Trim();
                if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
                {
                    // A header that appears twice, in any case, resolves to the same section, so
                    // its lines are merged there.
                    current = GetSection(trimmed.Substring(1, trimmed.Length - 2).Trim());
                }
                else
                {
                    current.Lines.Add(line);
                }
            }
        }

        public void SetConfig(string section, string key, string value)
        {
            var lines = GetSection(section).Lines;
            // Only the first line whose key matches is replaced, in place, as plain key=value with
            // no spacing kept.
            var index = lines.FindIndex(l => KeyOf(l) is string k && string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
            var entry = $"{key}={value}";
            if (index >= 0)
            {
                lines[index] = entry;
                return;
            }
            // A new key goes after the last entry, ahead of any trailing blank lines.
            var last = lines.FindLastIndex(l => l.Trim().Length > 0);
            // With no non-blank line, last is -1 and the entry goes first; for lines [a=1, "", ""]
            // last is 0 and b=2 lands at index 1.
            lines.Insert(last + 1, entry);
        }

        public void Write(string path, Encoding encoding)
        {
            var output = new List<string>();
            foreach (var section in _sections)
            {
                if (section.Name != null)
                {
                    output.Add($"[{section.Name}]");
                }
                output.AddRange(section.Lines);
            }
            File.WriteAllLines(path, output, encoding);
        }

        private Section GetSection(string name)
        {
            var section = _sections.FirstOrDefault(s => s.Name != null && string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
            if (section == null)
            {
                section = new Section { Name = name };
                _sections.Add(section);
            }
            return section;
        }

        private static string KeyOf(string line)
        {
            var trimmed = line.TrimStart();
            if (trimmed.StartsWith(";") || trimmed.StartsWith("#")) return null;
            var eq = trimmed.IndexOf('=');
            // eq > 0 rejects a line that begins with '='; for " Color = red" the key is Color.
            return eq > 0 ? trimmed.Substring(0, eq).Trim() : null;
        }
    }
}
