// Stands in for Enyim.Caching.MemcachedClient of the Enyim memcached client. Instead of talking
// to memcached servers it keeps the items in this process, one store per configuration section
// name, with memcached's rules: Add/Replace/Set, expiry, and values copied on store and get.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Enyim.Caching.Memcached;

namespace Enyim.Caching
{
    public sealed class MemcachedClient : IDisposable
    {
        private sealed class Entry
        {
            public byte[] Data;
            public bool IsRaw;
            public DateTime ExpiresAt;
        }

        private static readonly Dictionary<string, Dictionary<string, Entry>> stores =
            new Dictionary<string, Dictionary<string, Entry>>(StringComparer.Ordinal);

        private readonly Dictionary<string, Entry> items;

        /// <summary>
        /// A client of the servers named in the given configuration section; clients of the same
        /// section share their items.
        /// </summary>
        public MemcachedClient(string sectionName)
        {
            if (sectionName == null) throw new ArgumentNullException("sectionName");
            // The section is only a key here and nothing is read from configuration, whereas Enyim
            // loads the server list from that section. Items live in this process only.
            lock (stores)
            {
                if (!stores.TryGetValue(sectionName, out items))
                {
                    items = new Dictionary<string, Entry>(StringComparer.Ordinal);
                    stores.Add(sectionName, items);
                }
            }
        }

        public bool Store(StoreMode mode, string key, object value)
        {
            return DoStore(mode, key, value, DateTime.MaxValue);
        }

        public bool Store(StoreMode mode, string key, object value, TimeSpan validFor)
        {
            return DoStore(mode, key, value, ExpiryOf(validFor));
        }

        public bool Store(StoreMode mode, string key, object value, DateTime expiresAt)
        {
            return DoStore(mode, key, value, expiresAt);
        }

        /// <summary>
        /// Stores count bytes of value starting at offset.
        /// </summary>
        public bool Store(StoreMode mode, string key, byte[] value, int offset, int length, TimeSpan validFor)
        {
            if (value == null) throw new ArgumentNullException("value");
            byte[] part = new byte[length];
            Buffer.BlockCopy(value, offset, part, 0, length);
            return DoStore(mode, key, part, ExpiryOf(validFor));
        }

        public object Get(string key)
        {
            lock (items)
            {
                Entry entry = Find(key);
                if (entry == null) return null;
                return entry.IsRaw ? (byte[])entry.Data.Clone() : Deserialize(entry.Data);
            }
        }

        /// <summary>
        /// The stored value as T; default(T) when the key is not there.
        /// </summary>
        public T Get<T>(string key)
        {
            object value = Get(key);
            return value == null ? default(T) : (T)value;
        }

        public bool Remove(string key)
        {
            lock (items)
            {
                return Find(key) != null && items.Remove(key);
            }
        }

        public void FlushAll()
        {
            lock (items)
            {
                items.Clear();
            }
        }

        /// <summary>
        /// Empty, as no connections are held; Enyim's client releases its server sockets here.
        /// </summary>
        public void Dispose()
        {
        }

        private static DateTime ExpiryOf(TimeSpan validFor)
        {
            return validFor <= TimeSpan.Zero ? DateTime.MaxValue : DateTime.UtcNow.Add(validFor);
        }

        private bool DoStore(StoreMode mode, string key, object value, DateTime expiresAt)
        {
            if (key == null) throw new ArgumentNullException("key");
            if (expiresAt != DateTime.MaxValue && expiresAt.Kind != DateTimeKind.Utc) expiresAt = expiresAt.ToUniversalTime();
            byte[] raw = value as byte[];
            Entry entry = new Entry
            {
                IsRaw = raw != null,
                Data = raw != null ? (byte[])raw.Clone() : value == null ? null : Serialize(value),
                ExpiresAt = expiresAt
            };
            lock (items)
            {
                bool exists = Find(key) != null;
                if (mode == StoreMode.Add && exists) return false;
                if (mode == StoreMode.Replace && !exists) return false;
                items[key] = entry;
                return true;
            }
        }

        private Entry Find(string key)
        {
            Entry entry;
            if (!items.TryGetValue(key, out entry)) return null;
            if (entry.ExpiresAt <= DateTime.UtcNow)
            {
                items.Remove(key);
                return null;
            }
            return entry;
        }

        private static byte[] Serialize(object value)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, value);
                return ms.ToArray();
            }
        }

        private static object Deserialize(byte[] data)
        {
            if (data == null) return null;
            using (MemoryStream ms = new MemoryStream(data))
            {
                return new BinaryFormatter().Deserialize(ms);
            }
        }
    }
}
