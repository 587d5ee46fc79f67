/*
 * Holds a master user's ID, name, password, login count, server key and app ID as auto-properties
 * with no checks; numbers start at 0 and strings at null.
 */
using D9.Interface.Model;

namespace D9.Model
{
    public class MasterUserModel : IModel
    {
        public int ID { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 登录系统的次数
        /// </summary>
        public int LoginCount { get; set; }

        public string ServerKey { get; set; }

        public string AppID { get; set; }
    }
}
