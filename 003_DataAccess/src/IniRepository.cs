using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Reads a plain INI file (such as specsgml.ini): <c>[section]</c> lines followed by <c>key=value</c> lines.
    /// The file is read once, when the repository is made; later changes to the file are not seen.
    /// Section and key names are compared without regard to case, as the Windows profile functions do.
    /// </summary>
    public class IniRepository
    {
        #region Members

        // Each section holds its keys in file order with their values.
        private readonly Dictionary<string, List<KeyValuePair<string, string>>> sections =
            new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Constructors

        /// <summary>
        /// Reads the INI file; a file that does not exist reads as empty.
        /// </summary>
        /// <param name="iniFilePath">Full path of the INI file.</param>
        public IniRepository(string iniFilePath)
        {
            try
            {
                if (File.Exists(iniFilePath))
                {
                    this.Read(File.ReadAllLines(iniFilePath, Encoding.Default));
                }
            }
            catch (Exception ex)
            {
                // Errors are logged but not thrown, so a file that cannot be read leaves the
                // repository empty, like a missing file.
                ErrorLog.LogException(ex);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the key names of a section, each once, in file order; empty when the section is missing.
        /// </summary>
        /// <param name="section">Name of the section.</param>
        public string[] GetKeys(string section)
        {
            List<KeyValuePair<string, string>> keys = this.FindSection(section);
            if (keys == null)
            {
                return new string[0];
            }

            // Keys are already distinct, as Read keeps only the first of equal keys.
            return keys.Select(k => k.Key).ToArray();
        }

        /// <summary>
        /// Gets the value of a key in a section; an empty string when the section or key is missing.
        /// </summary>
        /// <param name="key">Name of the key.</param>
        /// <param name="section">Name of the section.</param>
        public string GetValue(string key, string section)
        {
            List<KeyValuePair<string, string>> keys = this.FindSection(section);
            if (keys != null)
            {
                foreach (KeyValuePair<string, string> pair in keys)
                {
                    if (string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase))
                    {
                        return pair.Value;
                    }
                }
            }

            return string.Empty;
        }

        #endregion

        #region Private Methods

        private void Read(string[] lines)
        {
            List<KeyValuePair<string, string>> currentKeys = null;
            foreach (string rawLine in lines)
            {
                string line = rawLine.Trim();
                // Only whole lines starting with ';' are comments; a ';' after a value stays part
                // of the value.
                if (line.Length == 0 || line.StartsWith(";"))
                {
                    continue;
                }

                if (line.StartsWith("["))
                {
                    int end = line.IndexOf(']');
                    // The name is what lies between '[' and the first ']', so "[Paths] x" gives
                    // "Paths". A missing ']' takes the rest of the line.
                    string name = (end > 0 ? line.Substring(1, end - 1) : line.Substring(1)).Trim();
                    // A section that appears twice is merged into one list, so its later keys join
                    // the earlier ones.
                    if (!this.sections.TryGetValue(name, out currentKeys))
                    {
                        currentKeys = new List<KeyValuePair<string, string>>();
                        this.sections.Add(name, currentKeys);
                    }

                    continue;
                }

                // Lines before the first section, or without '=', hold no key.
                int equals = line.IndexOf('=');
                // equals <= 0 also skips a line starting with '=', which would have an empty key.
                if (currentKeys == null || equals <= 0)
                {
                    continue;
                }

                string key = line.Substring(0, equals).Trim();
                string value = line.Substring(equals + 1).Trim();
                // One pair of matching outer quotes is removed, so "abc" in double quotes gives
                // abc. A lone quote character or mismatched quotes stay as they are.
                if (value.Length > 1 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
                {
                    value = value.Substring(1, value.Length - 2);
                }

                // The first of two equal keys wins, as GetValue finds it first.
                if (!currentKeys.Any(k => string.Equals(k.Key, key, StringComparison.OrdinalIgnoreCase)))
                {
                    currentKeys.Add(new KeyValuePair<string, string>(key, value));
                }
            }
        }

        private List<KeyValuePair<string, string>> FindSection(string section)
        {
            List<KeyValuePair<string, string>> keys = null;
            // Dictionary lookup throws on a null key, so a null section is treated as missing.
            if (section != null)
            {
                this.sections.TryGetValue(section, out keys);
            }

            return keys;
        }

        #endregion
    }
}
