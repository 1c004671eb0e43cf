using System.Collections.Generic;

namespace Veltetor
{
    public static class DictionaryUtils
    {
        /// <summary>
        /// Returns the value under key, adding a new one first if the key is missing.
        /// </summary>
        public static V SafeGetValue<K, V>(this Dictionary<K, V> dict, K key) where V : new()
        {
            V value;
            if (!dict.TryGetValue(key, out value))
            {
                value = new V();
                dict.Add(key, value);
            }
            return value;
        }

        /// <summary>
        /// Returns the value under key, or the default when the key is missing.
        /// </summary>
        public static V SafeGetValueNullable<K, V>(this Dictionary<K, V> dict, K key)
        {
            V value;
            dict.TryGetValue(key, out value);
            return value;
        }
    }
}
