using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Reads and writes SpecsIntact's settings in the registry. A hive is a sub key path
    /// under HKEY_CURRENT_USER, such as Software\SpecsIntact\FrontEnd\Settings.
    /// </summary>
    public class RegistryFunctions
    {
        #region Fields

        private const string SpecsIntactHive = @"Software\SpecsIntact";

        #endregion Fields

        #region Read

        /// <summary>
        /// The folder SpecsIntact's programs are installed in: the AppPath setting, else the folder of this program.
        /// </summary>
        public string GetAppPath()
        {
            string appPath = this.GetSingleKeyValue(Defaults.ApplicationSettingHive, "AppPath", string.Empty);
            if (string.IsNullOrEmpty(appPath))
            {
                appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }

            return appPath;
        }

        /// <summary>
        /// True when the hive exists.
        /// </summary>
        public bool CheckIfHiveExists(string hive)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(hive))
            {
                return key != null;
            }
        }

        /// <summary>
        /// Every value of the hive by name; empty when the hive does not exist.
        /// </summary>
        public Dictionary<string, object> GetKey(string hive)
        {
            return this.GetKeyKind(hive).ToDictionary(v => v.Item1, v => v.Item2);
        }

        /// <summary>
        /// Every value of the hive with its name and kind; empty when the hive does not exist.
        /// </summary>
        public List<Tuple<string, object, RegistryValueKind>> GetKeyKind(string hive)
        {
            var values = new List<Tuple<string, object, RegistryValueKind>>();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(hive))
            {
                if (key != null)
                {
                    foreach (string name in key.GetValueNames())
                    {
                        values.Add(Tuple.Create(name, key.GetValue(name), key.GetValueKind(name)));
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// The value of keyName in the hive as a string, or defaultValue when there is none.
        /// </summary>
        public string GetSingleKeyValue(string hive, string keyName, string defaultValue = "")
        {
            return GetValue(Registry.CurrentUser, hive, keyName, defaultValue);
        }

        /// <summary>
        /// The value of keyName in the hive as a string, or null when there is none.
        /// </summary>
        public string GetSingleKeyValueOrDefault(string hive, string keyName)
        {
            return GetValue(Registry.CurrentUser, hive, keyName, null);
        }

        /// <summary>
        /// The value of keyName in the hive under HKEY_LOCAL_MACHINE, or defaultValue when there is none.
        /// </summary>
        public string GetHKLMSingleKeyValue(string hive, string keyName, string defaultValue)
        {
            return GetValue(Registry.LocalMachine, hive, keyName, defaultValue);
        }

        /// <summary>
        /// The value of keyName in the hive under the named root ("CurrentUser" or "LocalMachine"), or an empty string.
        /// </summary>
        public string GetString(string rootName, string hive, string keyName)
        {
            RegistryKey root = rootName == "LocalMachine" ? Registry.LocalMachine : Registry.CurrentUser;
            return GetValue(root, hive, keyName, string.Empty);
        }

        /// <summary>
        /// The value of keyName under Software\SpecsIntact\mainFolder\subFolder, or an empty string.
        /// </summary>
        public string ReadOurRegistryString(string mainFolder, string subFolder, string keyName)
        {
            return this.GetSingleKeyValue(OurHive(mainFolder, subFolder), keyName, string.Empty);
        }

        #endregion Read

        #region Write

        /// <summary>
        /// Creates the hive when it does not exist.
        /// </summary>
        public void AddIfNotExists(string hive)
        {
            Registry.CurrentUser.CreateSubKey(hive).Dispose();
        }

        /// <summary>
        /// Writes keyName into the hive, creating the hive when needed.
        /// </summary>
        public void AddNewKeyAndValue(string hive, string keyName, object value, RegistryValueKind kind)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(hive))
            {
                key.SetValue(keyName, value, kind);
            }
        }

        /// <summary>
        /// Changes the value of keyName in the hive, creating the hive when needed.
        /// </summary>
        public void ModifyKey(string hive, string keyName, object value, RegistryValueKind kind)
        {
            this.AddNewKeyAndValue(hive, keyName, value, kind);
        }

        /// <summary>
        /// Writes the string under Software\SpecsIntact\mainFolder\subFolder.
        /// </summary>
        public void WriteOurRegistryString(string mainFolder, string subFolder, string keyName, string value)
        {
            this.AddNewKeyAndValue(OurHive(mainFolder, subFolder), keyName, value, RegistryValueKind.String);
        }

        /// <summary>
        /// Deletes the value keyName from the hive, if it is there.
        /// </summary>
        public void RemoveKey(string hive, string keyName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(hive, true))
            {
                if (key != null)
                {
                    key.DeleteValue(keyName, false);
                }
            }
        }

        /// <summary>
        /// Deletes each named sub key of the hive with all it holds.
        /// </summary>
        public void RemoveSubKey(string hive, string[] subKeys)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(hive, true))
            {
                if (key != null)
                {
                    foreach (string subKey in subKeys)
                    {
                        key.DeleteSubKeyTree(subKey, false);
                    }
                }
            }
        }

        #endregion Write

        #region Privates

        private static string OurHive(string mainFolder, string subFolder)
        {
            return string.Join(@"\", SpecsIntactHive, mainFolder, subFolder);
        }

        private static string GetValue(RegistryKey root, string hive, string keyName, string defaultValue)
        {
            using (RegistryKey key = root.OpenSubKey(hive))
            {
                object value = key == null ? null : key.GetValue(keyName);
                return value == null ? defaultValue : value.ToString();
            }
        }

        #endregion Privates
    }
}
