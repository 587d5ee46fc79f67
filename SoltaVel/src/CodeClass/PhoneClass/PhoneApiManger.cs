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
        private static object objs = new object();
        private static Dictionary<string, object> apiDictionary = new Dictionary<string, object>();

        public static HttpResponseMessage PhoneApiHelper(String phoneCalss, String className, object jsonData)
        {


            bool contains;
            lock (objs)
            {
                contains = apiDictionary.Keys.Contains(phoneCalss);
            }
            if (!contains)
            {
                var commandHandlerType = Assembly.GetExecutingAssembly().CreateInstance("SoltaVel.CodeClass.PhoneClass.MethodClass." + phoneCalss);
                lock (objs)
                {
                    if (!apiDictionary.Keys.Contains(phoneCalss))
                    {
                        apiDictionary.Add(phoneCalss, commandHandlerType);
                    }

                }

                return GetWmsMethod(commandHandlerType, className, jsonData);
            }
            else
            {
                object getobj = null;
                lock (objs)
                {
                    apiDictionary.TryGetValue(phoneCalss, out getobj);
                }
                return GetWmsMethod(getobj, className, jsonData);

            }

        }


        public static HttpResponseMessage GetWmsMethod(object obj, string className, object jsonData)
        {
            return obj.GetType()
                 .GetMethod(className).Invoke(obj, new object[] { jsonData }) as HttpResponseMessage;
        }




    }
}
