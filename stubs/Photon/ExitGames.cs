// Stand-in for ExitGames.Client.Photon's Hashtable and OperationResponse (the Photon SDK is not available here).
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        /// <summary>A missing key gives null instead of throwing.</summary>
        public new object this[object key]
        {
            get
            {
                object value;
                return key != null && TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }

        public override string ToString()
        {
            return "{" + string.Join(", ", this.Select(p => p.Key + "=" + p.Value).ToArray()) + "}";
        }
    }

    public class OperationResponse
    {
    }
}
