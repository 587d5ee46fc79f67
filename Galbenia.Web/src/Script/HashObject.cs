/*
 * Keeps named values in a case-insensitive dictionary whose indexer returns null for a missing
 * key. GetValue<T> converts stored values to the requested type through ObjectConverter, treating
 * missing, null, DBNull and empty-string values as the default. Clone and CopyTo copy entries
 * through the target's indexer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Galbenia.Web.Ajax.Serialization;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 数据对象：键不区分大小写，取不存在的键得到 null。
    /// </summary>
    [Serializable]
    public class HashObject : Dictionary<string, object>, IHashObject
    {
        /// <summary>
        /// With OrdinalIgnoreCase, "Id" and "ID" are the same key.
        /// </summary>
        public HashObject()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Pairs keys[i] with values[i]; both arrays must have the same length.
        /// </summary>
        public HashObject(string[] keys, params object[] values)
            : this()
        {
            if (keys == null)
                throw new ArgumentNullException("keys");
            if (values == null || values.Length != keys.Length)
                throw new ArgumentException("键与值的个数不一致", "values");
            for (int i = 0; i < keys.Length; i++)
            {
                // The indexer overwrites, so duplicate keys (including ones that differ only in
                // case) keep the last value, and no exception is thrown.
                this[keys[i]] = values[i];
            }
        }

        protected HashObject(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// This hides the base indexer. Through a Dictionary&lt;string, object&gt; reference, a
        /// missing key still throws KeyNotFoundException.
        /// </summary>
        public new object this[string key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set
            {
                base[key] = value;
            }
        }

        public T GetValue<T>(string key)
        {
            return GetValue<T>(key, default(T));
        }

        public T GetValue<T>(string key, T defaultValue)
        {
            object value;
            if (!TryGetValue(key, out value) || value == null || value is DBNull)
                return defaultValue;
            // A value already of type T is returned without conversion.
            if (value is T)
                return (T)value;
            // An empty string means "not filled in" for every type but string.
            if (value is string && ((string)value).Length == 0)
                return defaultValue;
            try
            {
                return (T)ObjectConverter.ConvertObjectToType(value, typeof(T), null, key);
            }
            catch (Exception ex)
            {
                // An InvalidCastException passes through unchanged. Any other failure is wrapped
                // with the key, value and type name, so callers catch only one exception type.
                if (ex is InvalidCastException)
                    throw;
                throw new InvalidCastException(string.Format("键“{0}”的值“{1}”不能转换为 {2}", key, value, typeof(T).Name), ex);
            }
        }

        /// <summary>
        /// A new HashObject with the same entries (the values themselves are not copied).
        /// </summary>
        public HashObject Clone()
        {
            HashObject result = new HashObject();
            // The new instance keeps the case-insensitive comparer because it is created through
            // the parameterless constructor.
            CopyTo(result);
            return result;
        }

        IHashObject IHashObject.Clone()
        {
            return Clone();
        }

        public void CopyTo(IHashObject target)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            foreach (KeyValuePair<string, object> pair in this)
            {
                // Keys that already exist in the target are overwritten, and the target's other
                // entries remain.
                target[pair.Key] = pair.Value;
            }
        }
    }
}
