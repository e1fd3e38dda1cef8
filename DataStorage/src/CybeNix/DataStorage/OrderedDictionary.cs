using System;
using System.Collections.Generic;

namespace CybeNix.DataStorage
{
    /// <summary>
    /// A dictionary that keeps its entries in insertion order, reachable by key and by position.
    /// </summary>
    public class OrderedDictionary<K, V>
    {
        private List<K> keys = new List<K>();
        private Dictionary<K, V> values = new Dictionary<K, V>();

        public int Count
        {
            get { return keys.Count; }
        }

        /// <summary>
        /// Setting a key that is not present adds it at the end.
        /// </summary>
        public V this[K key]
        {
            get { return values[key]; }
            set
            {
                if (!values.ContainsKey(key))
                    keys.Add(key);
                values[key] = value;
            }
        }

        public Tuple<K, V> this[int index]
        {
            get { return new Tuple<K, V>(keys[index], values[keys[index]]); }
        }

        public void Add(K key, V value)
        {
            values.Add(key, value);
            keys.Add(key);
        }

        public void Insert(int index, K key, V value)
        {
            values.Add(key, value);
            keys.Insert(index, key);
        }

        public bool Remove(K key)
        {
            keys.Remove(key);
            return values.Remove(key);
        }

        /// <summary>
        /// Keeps the keys and their order, and sets every value to its default.
        /// </summary>
        public void ResetValues()
        {
            foreach (K key in keys)
                values[key] = default(V);
        }
    }
}
