using System;
using Galbenia.Web.Script;
using System.Data;
namespace D9.BLL
{
    /// <summary>
    /// 以键值对的方式为DbOperatorBLL里的方法传指定的参数
    /// </summary>
    [Serializable]
    public class TypeSpPagerParams
    {
        /// <summary>
        /// 脚本参数
        /// </summary>
        public IHashObject QueryParams { get; set; }

        /// <summary>
        /// 脚本返回的数据
        /// </summary>
        public DataTable QueryData { get; set; }

        /// <summary>
        /// SQL执行者
        /// </summary>
        public DbHelper DbHelper { get; set; }
    }
}
