/*
 * Presents the key/value pairs from a toast activation as a read-only dictionary over the
 * marshalled array. Every lookup scans the array in order, so with duplicate keys the first match
 * wins, and Count includes each duplicate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Torritix.CommandPowerManager.GUI.Toast
{
    public class ToastNotificationUserInput : IReadOnlyDictionary<string, string>
    {
        private ToastNotificationActivator.NOTIFICATION_USER_INPUT_DATA[] _data;

        internal ToastNotificationUserInput(ToastNotificationActivator.NOTIFICATION_USER_INPUT_DATA[] data)
        {
            _data = data;
        }

        /// <summary>
        /// A missing key throws InvalidOperationException from First rather than
        /// KeyNotFoundException, so use TryGetValue or ContainsKey when the key may be absent.
        /// </summary>
        public string this[string key] => _data.First(i => i.Key == key).Value;

        public IEnumerable<string> Keys => _data.Select(i => i.Key);

        public IEnumerable<string> Values => _data.Select(i => i.Value);

        public int Count => _data.Length;

        public bool ContainsKey(string key)
        {
            return _data.Any(i => i.Key == key);
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _data.Select(i => new KeyValuePair<string, string>(i.Key, i.Value)).GetEnumerator();
        }

        public bool TryGetValue(string key, out string value)
        {
            foreach (var item in _data)
            {
                if (item.Key == key)
                {
                    value = item.Value;
                    return true;
                }
            }
            // When the key is not found, the value is null and the result is false.
            value = null;
            return false;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
