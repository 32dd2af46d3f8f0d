using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Mivalix.Network
{
    /// <summary>
    /// The synced properties of a NetworkView, by byte key. Set changes only this client; Sync
    /// also sends the value to the others through SyncPropertyRPC, and does not call the view's
    /// PropertyChanged here. Values are int, float, string or bool.
    /// </summary>
    public class PropertyBase : IPropertyOwner, IEnumerable<KeyValuePair<byte, object>>
    {
        public NetworkView view;

        private readonly SortedDictionary<byte, object> values = new SortedDictionary<byte, object>();

        public PropertyBase(NetworkView view)
        {
            this.view = view;
        }

        public object this[byte property]
        {
            get { return Get(property); }
            set { Set(property, value); }
        }

        public object Get(byte property, object defaultValue = null)
        {
            object value;
            return values.TryGetValue(property, out value) ? value : defaultValue;
        }

        public void Set(byte property, object value)
        {
            values[property] = value;
        }

        public void Sync(byte property, object value)
        {
            Set(property, value);
            view.RPC("SyncPropertyRPC", NetworkTarget.Others, property, value);
        }

        public IEnumerator<KeyValuePair<byte, object>> GetEnumerator()
        {
            // A copy, so that handlers may change properties while the caller goes through them.
            return new List<KeyValuePair<byte, object>>(values).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// One "key:type:value" entry per property, separated by ';', the value escaped. For
        /// example key 6 holding -1 and key 3 holding "A;B" give "3:s:A%3BB;6:i:-1".
        /// </summary>
        public string Serialize()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<byte, object> p in values)
            {
                if (text.Length > 0)
                {
                    text.Append(';');
                }
                string type = p.Value is int ? "i" : p.Value is float ? "f" : p.Value is bool ? "b" : "s";
                string value = p.Value is float ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
                text.Append(p.Key).Append(':').Append(type).Append(':').Append(Uri.EscapeDataString(value));
            }
            return text.ToString();
        }

        public void Deserialize(string serialized)
        {
            foreach (string entry in serialized.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split(':');
                string value = Uri.UnescapeDataString(parts[2]);
                switch (parts[1])
                {
                    case "i":
                        Set(byte.Parse(parts[0]), int.Parse(value, CultureInfo.InvariantCulture));
                        break;
                    case "f":
                        Set(byte.Parse(parts[0]), float.Parse(value, CultureInfo.InvariantCulture));
                        break;
                    case "b":
                        Set(byte.Parse(parts[0]), bool.Parse(value));
                        break;
                    default:
                        Set(byte.Parse(parts[0]), value);
                        break;
                }
            }
        }
    }
}
