/*
 * Routes a phone request to a handler object picked by name, creating it by reflection from the
 * executing assembly's MethodClass namespace on first use. One instance per name is cached in a
 * static dictionary shared by all callers, and every read or write of it takes apiLock. The named
 * public method is then invoked on that handler with the payload, and its result is returned as an
 * HttpResponseMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using System.Net.Http;
using System.Reflection;


namespace SoltaVel.CodeClass.PhoneClass
{
   public class PhoneApiManger
    {
        private static object apiLock = new object();
        private static Dictionary<string, object> apiDictionary = new Dictionary<string, object>();

        public static HttpResponseMessage PhoneApiHelper(String phoneCalss, String className, object jsonData)
        {


            bool contains;
            lock (apiLock)
            {
                contains = apiDictionary.Keys.Contains(phoneCalss);
            }
            if (!contains)
            {
                var handler = Assembly.GetExecutingAssembly().CreateInstance("SoltaVel.CodeClass.PhoneClass.MethodClass." + phoneCalss);
                lock (apiLock)
                {
                    // Checks again under the lock, because another thread may have added the same
                    // name after the first check; the first stored instance is kept, but this call
                    // still uses the handler it just created.
                    if (!apiDictionary.Keys.Contains(phoneCalss))
                    {
                        apiDictionary.Add(phoneCalss, handler);
                    }

                }

                return GetWmsMethod(handler, className, jsonData);
            }
            else
            {
                object handler = null;
                lock (apiLock)
                {
                    apiDictionary.TryGetValue(phoneCalss, out handler);
                }
                return GetWmsMethod(handler, className, jsonData);

            }

        }


        public static HttpResponseMessage GetWmsMethod(object obj, string className, object jsonData)
        {
            // The target method must accept exactly one argument; a return value that is not an
            // HttpResponseMessage comes back as null.
            return obj.GetType()
                 .GetMethod(className).Invoke(obj, new object[] { jsonData }) as HttpResponseMessage;
        }




    }
}
