// Stand-in for ExitGames.Client.Photon.Hashtable (Photon's property table, part of the Photon client library
// used by PUN classic). A dictionary of object keys; a missing key reads as null, like Photon's.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(int capacity) : base(capacity)
        {
        }

        /// <summary>A key that is not there reads as null instead of throwing.</summary>
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }

        public bool Contains(object key)
        {
            return ContainsKey(key);
        }

        public object Clone()
        {
            Hashtable copy = new Hashtable(Count);
            foreach (KeyValuePair<object, object> pair in this)
            {
                copy[pair.Key] = pair.Value;
            }
            return copy;
        }

        public override string ToString()
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<object, object> pair in this)
            {
                parts.Add(pair.Key + "=" + pair.Value);
            }
            return "{" + string.Join(", ", parts) + "}";
        }

        /// <summary>Copy holding only the string keys (custom properties are string-keyed).</summary>
        internal Hashtable StringKeysOnly()
        {
            Hashtable copy = new Hashtable();
            foreach (KeyValuePair<object, object> pair in this)
            {
                if (pair.Key is string)
                {
                    copy[pair.Key] = pair.Value;
                }
            }
            return copy;
        }

        /// <summary>Writes the given entries into this table; a null value deletes its key.</summary>
        internal void MergeDeletingNulls(Hashtable changes)
        {
            foreach (KeyValuePair<object, object> pair in changes)
            {
                if (pair.Value == null)
                {
                    Remove(pair.Key);
                }
                else
                {
                    base[pair.Key] = pair.Value;
                }
            }
        }

        /// <summary>True when every expected entry equals the current one (a missing key counts as null).</summary>
        internal bool Matches(Hashtable expected)
        {
            if (expected == null)
            {
                return true;
            }
            foreach (KeyValuePair<object, object> pair in expected)
            {
                if (!object.Equals(this[pair.Key], pair.Value))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
