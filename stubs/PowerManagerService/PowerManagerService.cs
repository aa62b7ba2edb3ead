/*
 * Stand-in for the power-manager service and the device behind it (BIOS, batteries, power
 * adapter, screen, keyboard). It keeps that state as key=value lines in one plain data file,
 * PowerManagerService.ini beside this assembly, or the file named by the environment variable
 * TORRITIX_POWERMANAGER_DATA. It only stores and answers: Set writes the values to the file at
 * once, and a poll of the file every half second picks up edits made by hand. Both raise Changed
 * with the keys whose values changed. All rules live in the callers.
 */
namespace PowerManager
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;

    public sealed class PowerManagerService
    {
        public const string DataFileVariable = "TORRITIX_POWERMANAGER_DATA";

        public static readonly PowerManagerService Instance = new PowerManagerService();

        private readonly object _lock = new object();
        private readonly string _file;
        private readonly Timer _poll;
        private Dictionary<string, string> _values = new Dictionary<string, string>();
        private string _text = string.Empty;

        private PowerManagerService()
        {
            _file = Environment.GetEnvironmentVariable(DataFileVariable);
            if (string.IsNullOrEmpty(_file))
                _file = Path.Combine(Path.GetDirectoryName(typeof(PowerManagerService).Assembly.Location), "PowerManagerService.ini");
            Reload(null);
            _poll = new Timer(Reload, this, 500, 500);
        }

        /// <summary>Raised with the keys whose values changed, by Set or by an edit of the file.</summary>
        public event Action<ICollection<string>> Changed;

        /// <summary>True: what answers is this stand-in, not the real service.</summary>
        public bool IsSimulation
        {
            get { return true; }
        }

        /// <summary>The value stored under key, or null.</summary>
        public string Get(string key)
        {
            lock (_lock)
            {
                string value;
                return _values.TryGetValue(key, out value) ? value : null;
            }
        }

        /// <summary>Stores the values and writes the file, keeping its other lines.</summary>
        public void Set(IDictionary<string, string> values)
        {
            Reload(this);
            List<string> changed;
            lock (_lock)
            {
                changed = values.Where(v => Get(v.Key) != v.Value).Select(v => v.Key).ToList();
                var lines = _text.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
                if (lines.Count > 0 && lines[lines.Count - 1].Length == 0)
                    lines.RemoveAt(lines.Count - 1);
                foreach (var key in changed)
                {
                    int i = lines.FindIndex(l => !l.TrimStart().StartsWith("#") && l.Split('=')[0].Trim() == key);
                    if (i < 0)
                        lines.Add(key + "=" + values[key]);
                    else
                        lines[i] = key + "=" + values[key];
                    _values[key] = values[key];
                }
                _text = string.Join(Environment.NewLine, lines) + Environment.NewLine;
                File.WriteAllText(_file, _text);
            }
            Raise(changed);
        }

        private void Reload(object state)
        {
            List<string> changed;
            lock (_lock)
            {
                string text;
                try
                {
                    text = File.ReadAllText(_file);
                }
                catch (IOException)
                {
                    return;
                }
                if (text == _text)
                    return;
                var values = new Dictionary<string, string>();
                foreach (var line in text.Split('\n').Select(l => l.Trim()))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0 && !line.StartsWith("#"))
                        values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
                changed = values.Keys.Union(_values.Keys).Where(k => Get(k) != (values.ContainsKey(k) ? values[k] : null)).ToList();
                _values = values;
                _text = text;
            }
            if (state != null)
                Raise(changed);
        }

        private void Raise(List<string> changed)
        {
            var handler = Changed;
            if (handler != null && changed.Count > 0)
                handler(changed);
        }
    }
}
