using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace D9.Cache
{
    /// <summary>
    /// 文件缓存：the value as JSON in one file, so it outlives a restart of the site.
    /// </summary>
    internal sealed class FileDataCache : IDataCache
    {
        private static readonly Dictionary<string, object> locks = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly string fileName;

        public FileDataCache(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// A file name made of the key's MD5, since profiles and names may hold characters a file
        /// name cannot.
        /// </summary>
        internal static string FileNameOf(string key)
        {
            return Galbenia.Common.StringUtils.MD5(key) + ".json";
        }

        public T GetData<T>()
        {
            lock (LockOf(fileName))
            {
                if (!File.Exists(fileName))
                {
                    return default(T);
                }
                try
                {
                    return JsonConvert.DeserializeObject<T>(File.ReadAllText(fileName, Encoding.UTF8));
                }
                catch (JsonException)
                {
                    // a file written for another type, or cut short: the caller reloads from the
                    // database
                    return default(T);
                }
            }
        }

        public void SetData(object data)
        {
            lock (LockOf(fileName))
            {
                if (data == null)
                {
                    File.Delete(fileName);
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                string temp = fileName + ".tmp";
                File.WriteAllText(temp, JsonConvert.SerializeObject(data), Encoding.UTF8);
                File.Copy(temp, fileName, true);
                File.Delete(temp);
            }
        }

        public void InvalidData()
        {
            lock (LockOf(fileName))
            {
                File.Delete(fileName);
            }
        }

        private static object LockOf(string name)
        {
            lock (locks)
            {
                object result;
                if (!locks.TryGetValue(name, out result))
                {
                    result = new object();
                    locks.Add(name, result);
                }
                return result;
            }
        }
    }
}
