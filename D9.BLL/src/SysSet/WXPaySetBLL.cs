/*
 * Reads and saves the WeChat Pay settings of the account the session points at, creating a new DAL
 * on the session connection for each call.
 */
using D9.DAL.SysSet;
using D9.Interface.Model;
using Galbenia.Web.Script;
using StructureMap;

namespace D9.BLL.SysSet
{
    /// <summary>
    /// 微信支付参数
    /// </summary>
    public class WXPaySetBLL
    {
        /// <summary>
        /// 当前账套的微信支付参数
        /// </summary>
        public IHashObject QueryData()
        {
            return CreateDAL().QueryData();
        }

        /// <summary>
        /// 保存微信支付参数；成功时 CustomData 是保存后的全部微信参数
        /// </summary>
        public IResultData SaveCfg(IHashObject data)
        {
            // The result comes from the container, and SaveCfg fills it through ref.
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            CreateDAL().SaveCfg(data, ref result);
            return result;
        }

        /// <summary>
        /// 当前账套的 DAL（缓存按账套库名区分）
        /// </summary>
        private static WXPaySetDAL CreateDAL()
        {
            // Depends on SessionManager.ConnectionString, so it must be called within a signed-in
            // session.
            return new WXPaySetDAL(SessionManager.ConnectionString, string.Empty);
        }
    }
}
