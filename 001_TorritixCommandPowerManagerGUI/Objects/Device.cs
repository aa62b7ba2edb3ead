/*
 * The providers' one way to the power-manager service: typed reads of its values, writes of
 * several values at once, and its change event. Value formats: true/false, integers, enum names,
 * comma-separated lists and HH:mm times.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PowerManager;

namespace Torritix.CommandPowerManager.Objects
{
    internal static class Device
    {
        public static PowerManagerService Service
        {
            get { return PowerManagerService.Instance; }
        }

        public static string Get(string key)
        {
            return Service.Get(key);
        }

        public static bool GetBool(string key)
        {
            return string.Equals(Get(key), "true", StringComparison.OrdinalIgnoreCase);
        }

        public static int GetInt(string key)
        {
            return int.Parse(Get(key), CultureInfo.InvariantCulture);
        }

        public static T GetEnum<T>(string key)
        {
            return (T)Enum.Parse(typeof(T), Get(key), true);
        }

        public static string[] GetList(string key)
        {
            return (Get(key) ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
        }

        public static DateTime ParseTime(string text)
        {
            return DateTime.Today + TimeSpan.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>Writes key/value pairs given as alternating arguments.</summary>
        public static void Set(params object[] pairs)
        {
            var values = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2)
                values[(string)pairs[i]] = Format(pairs[i + 1]);
            Service.Set(values);
        }

        /// <summary>A value in the service's format; several values give a comma-separated list.</summary>
        public static string Format(params object[] values)
        {
            return string.Join(",", values.Select(v => v is bool ? ((bool)v ? "true" : "false")
                : v is DateTime ? ((DateTime)v).ToString("HH:mm", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture)));
        }
    }
}
