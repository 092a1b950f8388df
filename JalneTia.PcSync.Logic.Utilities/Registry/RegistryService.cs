namespace JalneTia.PcSync.Logic.Utilities.Registry
{
    using System;
    using System.Collections.Generic;

    using Contracts.Registry;

    using Microsoft.Win32;

    using NLog;

    /// <summary>
    /// Registry access by full key names that start with the hive, e.g.
    /// "HKEY_LOCAL_MACHINE\SOFTWARE\...". A 64-bit OS is always read in its 64-bit view, so the
    /// 32-bit registrations are reached through their explicit Wow6432Node paths. The value name ""
    /// is the key's default value. A bool is stored as a non-zero DWORD, and only a DWORD counts
    /// as an int.
    /// </summary>
    public class RegistryService : IRegistryService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static readonly IDictionary<string, RegistryHive> Hives = new Dictionary<string, RegistryHive>(StringComparer.OrdinalIgnoreCase)
        {
            { "HKEY_CLASSES_ROOT", RegistryHive.ClassesRoot },
            { "HKEY_CURRENT_USER", RegistryHive.CurrentUser },
            { "HKEY_LOCAL_MACHINE", RegistryHive.LocalMachine }
        };

        public string CombineKeyName(string keyName1, string keyName2)
        {
            return keyName1 + "\\" + keyName2;
        }

        public bool GetBoolValue(string fullKeyName, string valueName)
        {
            return this.GetIntValue(fullKeyName, valueName) != 0;
        }

        public bool GetBoolValue(string fullKeyName, string valueName, bool defaultValue)
        {
            return this.GetIntValue(fullKeyName, valueName, defaultValue ? 1 : 0) != 0;
        }

        public void SetBoolValue(string fullKeyName, string valueName, bool value)
        {
            this.SetIntValue(fullKeyName, valueName, value ? 1 : 0);
        }

        /// <summary>
        /// A missing value, or one that is not a DWORD, reads as 0.
        /// </summary>
        public int GetIntValue(string fullKeyName, string valueName)
        {
            return this.GetValue(fullKeyName, valueName) as int? ?? 0;
        }

        public int GetIntValue(string fullKeyName, string valueName, int defaultValue)
        {
            return this.GetValueOrDefault(fullKeyName, valueName, defaultValue);
        }

        public void SetIntValue(string fullKeyName, string valueName, int value)
        {
            this.SetValue(fullKeyName, valueName, value, RegistryValueKind.DWord);
        }

        /// <summary>
        /// A missing key or value, or one that is not a string, reads as null.
        /// </summary>
        public string GetStringValue(string fullKeyName, string valueName)
        {
            return this.GetValue(fullKeyName, valueName) as string;
        }

        public string GetStringValue(string fullKeyName, string valueName, string defaultValue)
        {
            return this.GetValueOrDefault(fullKeyName, valueName, defaultValue);
        }

        public void SetStringValue(string fullKeyName, string valueName, string value)
        {
            this.SetValue(fullKeyName, valueName, value, RegistryValueKind.String);
        }

        public bool ValueExists(string fullKeyName, string valueName)
        {
            return this.GetValue(fullKeyName, valueName) != null;
        }

        public void DeleteValue(string fullKeyName, string valueName)
        {
            using (var key = OpenKey(fullKeyName, true))
            {
                if (key != null)
                {
                    key.DeleteValue(valueName, false);
                }
            }
        }

        public bool SubKeyExists(string fullKeyName)
        {
            using (var key = OpenKey(fullKeyName, false))
            {
                return key != null;
            }
        }

        public void CreateSubKey(string fullKeyName)
        {
            using (CreateKey(fullKeyName))
            {
            }
        }

        /// <summary>
        /// The key must have no subkeys; a missing key is no error.
        /// </summary>
        public void DeleteSubKey(string fullKeyName)
        {
            string subKeyName;
            using (var baseKey = OpenBaseKey(fullKeyName, out subKeyName))
            {
                baseKey.DeleteSubKey(subKeyName, false);
            }
        }

        public void DeleteSubKeyTree(string fullKeyName)
        {
            string subKeyName;
            using (var baseKey = OpenBaseKey(fullKeyName, out subKeyName))
            {
                baseKey.DeleteSubKeyTree(subKeyName, false);
            }
        }

        /// <summary>
        /// Every key is closed right after use, so each read sees what other processes wrote.
        /// </summary>
        private object GetValue(string fullKeyName, string valueName)
        {
            using (var key = OpenKey(fullKeyName, false))
            {
                return key == null ? null : key.GetValue(valueName);
            }
        }

        /// <summary>
        /// A missing value, one of another type or a read error gives the default.
        /// </summary>
        private T GetValueOrDefault<T>(string fullKeyName, string valueName, T defaultValue)
        {
            try
            {
                var value = this.GetValue(fullKeyName, valueName);
                return value is T ? (T)value : defaultValue;
            }
            catch (Exception e)
            {
                Logger.Debug("reading '" + fullKeyName + "' failed: ", e);
                return defaultValue;
            }
        }

        private void SetValue(string fullKeyName, string valueName, object value, RegistryValueKind valueKind)
        {
            using (var key = CreateKey(fullKeyName))
            {
                key.SetValue(valueName, value, valueKind);
            }
        }

        private static RegistryKey OpenKey(string fullKeyName, bool writable)
        {
            string subKeyName;
            using (var baseKey = OpenBaseKey(fullKeyName, out subKeyName))
            {
                return baseKey.OpenSubKey(subKeyName, writable);
            }
        }

        private static RegistryKey CreateKey(string fullKeyName)
        {
            string subKeyName;
            using (var baseKey = OpenBaseKey(fullKeyName, out subKeyName))
            {
                return baseKey.CreateSubKey(subKeyName);
            }
        }

        private static RegistryKey OpenBaseKey(string fullKeyName, out string subKeyName)
        {
            var separator = fullKeyName.IndexOf('\\');
            var hiveName = separator < 0 ? fullKeyName : fullKeyName.Substring(0, separator);
            subKeyName = separator < 0 ? string.Empty : fullKeyName.Substring(separator + 1);

            RegistryHive hive;
            if (!Hives.TryGetValue(hiveName, out hive))
            {
                throw new ArgumentException("unknown registry hive: " + hiveName, "fullKeyName");
            }

            return RegistryKey.OpenBaseKey(hive, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default);
        }
    }
}
