/*
 * Reads and writes registry values by full path: "HKLM\...", "HKCU\..." or "HKCR\...", the value
 * name after the last backslash, a trailing backslash meaning the key's default value. bool, int
 * and enum values are kept as DWORD, everything else as a string (numbers in the invariant
 * culture). A missing key or value reads as the given default. The useInterop flag chooses a
 * native access path; Microsoft.Win32.Registry serves both here.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace Torritix.CommandPowerManager.Objects
{
    public static class RegistryEx
    {
        public static T ReadValue<T>(string valuePath, T defaultValue = default(T), bool useInterop = false)
        {
            string name;
            using (var key = Open(valuePath, false, out name))
            {
                object raw = key == null ? null : key.GetValue(name);
                if (raw == null)
                    return defaultValue;
                Type type = typeof(T);
                if (type.IsEnum)
                    return (T)(raw is string ? Enum.Parse(type, (string)raw) : Enum.ToObject(type, raw));
                return (T)Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
            }
        }

        public static void SaveValue<T>(string valuePath, T value, bool useInterop = false)
        {
            if (value is bool || value is int || value is Enum)
                Write(valuePath, Convert.ToInt32(value), RegistryValueKind.DWord);
            else
                Write(valuePath, Convert.ToString(value, CultureInfo.InvariantCulture), RegistryValueKind.String);
        }

        public static void SaveValue(string valuePath, string value, RegistryValueKind kind)
        {
            Write(valuePath, value, kind);
        }

        public static void RemoveKey(string keyPath, bool recursive)
        {
            string name;
            using (var parent = Open(keyPath.TrimEnd('\\'), true, out name))
            {
                if (recursive)
                    parent.DeleteSubKeyTree(name, false);
                else
                    parent.DeleteSubKey(name, false);
            }
        }

        internal static void RemoveValue(string valuePath)
        {
            string name;
            using (var key = Open(valuePath, true, out name))
                key.DeleteValue(name, false);
        }

        private static void Write(string valuePath, object value, RegistryValueKind kind)
        {
            string name;
            using (var key = Open(valuePath, true, out name))
                key.SetValue(name, value, kind);
        }

        /// <summary>Opens (or, to write, creates) the key of a full value path; name gets the value name.</summary>
        private static RegistryKey Open(string valuePath, bool write, out string name)
        {
            int cut = valuePath.LastIndexOf('\\');
            name = valuePath.Substring(cut + 1);
            string keyPath = valuePath.Substring(0, cut).Replace(@"\\", @"\").TrimEnd('\\');
            int hiveEnd = keyPath.IndexOf('\\');
            string hive = hiveEnd < 0 ? keyPath : keyPath.Substring(0, hiveEnd);
            string sub = hiveEnd < 0 ? string.Empty : keyPath.Substring(hiveEnd + 1);
            RegistryKey root;
            switch (hive.ToUpperInvariant())
            {
                case "HKLM": root = Registry.LocalMachine; break;
                case "HKCU": root = Registry.CurrentUser; break;
                case "HKCR": root = Registry.ClassesRoot; break;
                default: throw new ArgumentException("Unknown registry hive in " + valuePath);
            }
            return write ? root.CreateSubKey(sub) : root.OpenSubKey(sub);
        }
    }
}
