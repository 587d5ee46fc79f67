/*
 * Static registry that maps API method names such as d9.customer.register to handler types.
 * Register fills it, and AbstractApiHandle.GetClassInstance reads it through TryGetValue. The
 * dictionary is shared across the process and stays empty until Register runs, so any lookup
 * before then reports the method as unsupported.
 */
using System;
using System.Collections.Generic;

namespace D9.Api.ApiHandle
{
    /// <summary>
    /// API类型注册
    /// </summary>
    public static class ApiRegisterClassType
    {
        /// <summary>
        /// Uses the default case-sensitive string comparer, so a method name must match its
        /// registered key exactly.
        /// </summary>
        private static Dictionary<string, Type> classDictionary = new Dictionary<string, Type>();
        private static object lockObj = new object();

        /// <summary>
        /// 注册项
        /// </summary>
        public static void Register()
        {
            // Clearing first makes Register rebuild the table. Without it, RegisterMethod would
            // skip every name already present and keep the old mapping.
            classDictionary.Clear();

            //注册账套
            RegisterMethod("d9.servers.register", typeof(ServersRegisterHandlecs));//注册服务器
            RegisterMethod("d9.customer.register", typeof(CustomerRegisterHandlecs));//注册账套
            RegisterMethod("d9.customer.delete", typeof(CustomerDeleteHandlecs));//删除账套
            RegisterMethod("d9.customer.update", typeof(CustomerUpdateHandlecs));//更新账套
            RegisterMethod("d9.customer.changeserver", typeof(ServerChangeHandlecs));//账套换服务器
            RegisterMethod("d9.customer.edit", typeof(CustomerEditHandle));//账套修改
            RegisterMethod("d9.customer.stop", typeof(CustomerStopHandlecs));//账套关停
            RegisterMethod("d9.customer.getztlist", typeof(GetZTListhandle));//获取账套列表
            RegisterMethod("d9.customer.bindzt", typeof(BindZTHandle));//绑定租套
            RegisterMethod("d9.customer.customersunc", typeof(CustomerSyncHandle));//账套同步
            RegisterMethod("d9.customer.getztdblist", typeof(GetZTDBListHandle));//获取账套对应数据库列表
            RegisterMethod("d9.customer.getd9dbinfo", typeof(GetD9DBInfoHandle));//获取d9数据库连接信息
            RegisterMethod("d9.servers.bindlinkpath", typeof(BindLinkPathHandle));//绑定共享路径

        }
        /// <summary>
        /// 注册指令
        /// </summary>
        /// <param name="apiMehthodName">方法名</param>
        /// <param name="t">操作类</param>
        private static void RegisterMethod(string apiMehthodName, Type t)
        {
            // The name is checked again inside the lock so that two threads registering the same
            // name cannot both call Add. The first registration of a name wins, and later ones are
            // ignored without error.
            if (!classDictionary.ContainsKey(apiMehthodName))
            {
                lock (lockObj)
                {
                    if (!classDictionary.ContainsKey(apiMehthodName))
                    {
                        classDictionary.Add(apiMehthodName, t);
                    }
                }
            }
        }

        /// <summary>
        /// 取值
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="t">输出 type</param>
        /// <returns></returns>
        public static bool TryGetValue(string key, out Type t)
        {
            // Returns false with a null type for an unknown name instead of throwing.
            if (!classDictionary.ContainsKey(key))
            {
                t = null;
                return false;
            }
            else
                return classDictionary.TryGetValue(key, out t);
        }
    }
}
