using System.Collections.Generic;

namespace Qualeto.CSCommon
{
    public partial class MemoryIniFile
    {
        /// <summary>
        /// Reads INI lines: "[section]" starts a section, "key=value" sets a key in it; blank lines,
        /// comments (";" or "#") and keys before the first section are skipped.
        /// </summary>
        private void AddContent(IEnumerable<string> lines)
        {
            string section = null;

            foreach (var rawLine in lines)
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    if (!_iniSections.ContainsKey(section))
                    {
                        _iniSections.Add(section, new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase));
                    }
                    continue;
                }

                var separator = line.IndexOf('=');
                if (section == null || separator <= 0)
                {
                    continue;
                }

                WriteString(section, line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim());
            }
        }
    }
}
