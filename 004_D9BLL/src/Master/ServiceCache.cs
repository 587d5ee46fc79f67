using System.Collections.Generic;

namespace D9.BLL.Master
{
    public class ServiceCache
    {
        static Dictionary<string, object> CacheDictionary = new Dictionary<string, object>();

        public static void Add(string key, object value)
        {
            CacheDictionary.Add(key, value);
        }

        public static void Update(string key, object value)
        {
            CacheDictionary.Remove(key);
            CacheDictionary.Add(key, value);
        }

        public static void Delete(string key, object value)
        {
            CacheDictionary.Remove(key);
        }

        public static T Get<T>(string key)
        {
            return (T)CacheDictionary[key];
        }

        public static bool Exsits(string key)
        {
            return CacheDictionary.ContainsKey(key);
        }
    }
}
