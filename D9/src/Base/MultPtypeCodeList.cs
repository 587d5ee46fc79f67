/*
 * Lists the multi-code settings of business units and handles clearing and copying them.
 * Initialize loads the first grid page through the multPtypeCodeBll field, which ClearData also
 * uses, while CopyCode builds a new MultPtypeCodeBLL. ExactBtype passes lookups to BillParentBLL.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.BaseInfo;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using D9.BLL.Bill;

namespace D9.Base
{
    /// <summary>
    /// 多编码维护列表
    /// </summary>
    [NeedLogin]
    public class MultPtypeCodeList : BasePageParent
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObject parm = new HashObject();
            // The starting query uses BTypeID 0 with a blank code and name.
            parm["BTypeID"] = 0;
            parm["UserCode"] = "";
            parm["FullName"] = "";
            Context["GridDataSource"] = multPtypeCodeBll.PageDataSource<object>(parm);
        }

        /// <summary>
        /// 清空此往来单位
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public IResultData ClearData(MultPtypeCodeModel model)
        {
            // Clearing is the business object's Delete applied to the posted model.
            return multPtypeCodeBll.Delete(model);
        }

        /// <summary>
        /// 复制编码配置
        /// </summary>
        /// <param name="obj">复制参数hash对象</param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public IResultData CopyCode(IHashObject obj)
        {
            // The source ID is read as an int, but the target BTypeID is passed on as text, so
            // CopyCode handles its format.
            int YBTypeID = obj.GetValue<int>("YBTypeID");
            string BTypeID = obj.GetValue<string>("BTypeID");
            return new MultPtypeCodeBLL().CopyCode(YBTypeID, BTypeID);
        }

        /// <summary>
        /// The menu ID is fixed here rather than read from the page parameters.
        /// </summary>
        protected override int GetMenuId()
        {
            //往来单位多编码配置菜单ID
            return 2510;
        }
        /// <summary>
        /// Created when the page object is constructed and shared by Initialize and ClearData.
        /// </summary>
        private IBaseInfo<MultPtypeCodeModel> multPtypeCodeBll = BaseManager.CreateInstall<MultPtypeCodeModel>(BaseInfoType.MultPtypeCodeBLL);        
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
