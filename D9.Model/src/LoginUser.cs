using System;
using System.Xml.Serialization;
using Galbenia;
using Galbenia.Web.Script;
using D9.Interface.Model;
using Newtonsoft.Json;

namespace D9.Model
{
    /// <summary>
    /// 账户数据
    /// </summary>
    [Serializable]
    public class LoginUser : IModel
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 用户代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 账套链接字符串
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// 验证码
        /// </summary>
        public string verificationCode { get; set; }

        /// <summary>
        /// 数据库名
        /// </summary>
        public string DBName { get; set; }
        /// <summary>
        /// 角色列表
        /// </summary>
        public IHashObjectList Role { get; set; }

        /// <summary>
        /// 权限列表
        /// </summary>
        public IHashObjectList Limit { get; set; }

        /// <summary>
        /// 账户名称
        /// </summary>
        public string ZTName { get; set; }

        /// <summary>
        /// 账户代码
        /// </summary>
        public string ZTCode { get; set; }

        /// <summary>
        /// 记录登录的MAC地址
        /// </summary>
        public string MacAddr { get; set; }

        /// <summary>
        /// 角色是否设置了权限
        /// </summary>
        public bool HasExt { get; set; }

        /// <summary>
        /// 登录的次数
        /// </summary>
        public int LoginCount { get; set; }

        /// <summary>
        /// 是否修改默认密码
        /// </summary>
        public bool ModifyFirstPwd { get; set; }

        /// <summary>
        /// 账户到期天数
        /// </summary>
        public int ExpDay { get; set; }

        /// <summary>
        /// 狗编号
        /// </summary>
        public string DogNumber { get; set; }

        /// <summary>
        /// 显示验证码
        /// </summary>
        public bool ShowVerificationCode { get; set; }

        /// <summary>
        /// SysRow is false until set, as are the other bools here.
        /// </summary>
        public bool SysRow { get; set; }
        /// <summary>
        /// 已登录用户数
        /// </summary>
        public int CurrentDogUserNumber { get; set; }

        /// <summary>
        /// 已经使用的席位数
        /// </summary>
        public int CurrentOperatetorNumber { get; set; }
        /// <summary>
        /// 授权经销商ID
        /// </summary>
        public int DealerID { get; set; }

        /// <summary>
        /// IsWxLogin is false until set, so a plain new LoginUser counts as a non-WX login.
        /// </summary>
        public bool IsWxLogin { get; set; }

    }

    /// <summary>
    /// SerializableAttribute is not inherited, so this subclass needs its own to be
    /// binary-serializable along with the LoginUser members; the two added strings are null until
    /// set.
    /// </summary>
    [Serializable]
    public class WXBindUser : LoginUser
    {
        /// <summary>
        /// nickname and openid use the same lower-case names as WXUserInfo, so values copy across
        /// by name.
        /// </summary>
        public string nickname { get; set; }

        public string openid { get; set; }
    }  
}
