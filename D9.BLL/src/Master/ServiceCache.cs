/*
 * A process-wide key/value store shared through static members. Every operation takes the same
 * lock, so calls never interleave.
 */
using System.Collections.Generic;

namespace D9.BLL.Master
{
    public class ServiceCache
    {
        static Dictionary<string, object> CacheDictionary = new Dictionary<string, object>();
        static readonly object CacheLock = new object();

        public static void Add(string key, object value)
        {
            lock (CacheLock)
            {
                // Dictionary.Add throws on a duplicate key; use Update to replace an entry.
                CacheDictionary.Add(key, value);
            }
        }

        /// <summary>
        /// Removing and then adding makes this an insert-or-replace.
        /// </summary>
        public static void Update(string key, object value)
        {
            lock (CacheLock)
            {
                CacheDictionary.Remove(key);
                CacheDictionary.Add(key, value);
            }
        }

        public static void Delete(string key, object value)
        {
            lock (CacheLock)
            {
                CacheDictionary.Remove(key);
            }
        }

        public static T Get<T>(string key)
        {
            lock (CacheLock)
            {
                // A missing key throws KeyNotFoundException, and a wrong T throws
                // InvalidCastException.
                return (T)CacheDictionary[key];
            }
        }

        public static bool Exsits(string key)
        {
            lock (CacheLock)
            {
                return CacheDictionary.ContainsKey(key);
            }
        }
    }
}
