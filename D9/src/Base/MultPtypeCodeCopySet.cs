/*
 * Opens the copy dialog for multi-code settings. Initialize copies the source business unit's ID
 * and name from the page parameters into DataSource under Y-prefixed keys, so they stay apart from
 * the target unit chosen on the page. ExactBtype passes its parameters to BillParentBLL.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.Bill;

namespace D9.Base
{
    /// <summary>
    /// 多编码复制界面
    /// </summary>
    [NeedLogin]
    public class MultPtypeCodeCopySet : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var source = new HashObject();
            //源往来单位ID
            source["YBTypeID"] = pageParams["BTypeID"];
            //源往来单位名称
            source["YBTypeName"] = pageParams["BTypeName"];
            Context["DataSource"] = source;
        }
        /// <summary>
        /// One bill business object per page instance serves ExactBtype.
        /// </summary>
        private BillParentBLL bll = new BillParentBLL();
        /// <summary>
        /// 单据编号验重
        /// </summary>
        /// <param name="pageParam">页面参数</param>
        /// <returns></returns>
        [NeedSyncProxy, Galbenia.Web.Ajax.WebMethod]
        public IHashObject ExactBtype(IHashObject pageParam)
        {
            return bll.ExactBtype(pageParam);
        }
    }
}
