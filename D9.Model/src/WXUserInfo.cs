/*
 * Serializable holder of user profile fields with lowercase names, all kept as strings, including
 * sex and privilege, with no conversion or checks.
 */
using System;
using D9.Interface.Model;

namespace D9.Model
{
    [Serializable]
    public class WXUserInfo
    {
        public string openid { get; set; }
        public string nickname { get; set; }
        public string sex { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string headimgurl { get; set; }
        public string privilege { get; set; }
        public string unionid { get; set; }
    }
}
