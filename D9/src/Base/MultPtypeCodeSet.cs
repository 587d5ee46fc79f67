/*
 * Edits the code for one business unit and goods pair. Initialize copies six identifying page
 * parameters into DataSource for the form, and SetData saves the posted model through the
 * multi-code business object's Update.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.BaseInfo;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model.BaseInfo;

namespace D9.Base
{
    /// <summary>
    /// 往来单位多编码设置界面
    /// </summary>
    [NeedLogin]
    public class MultPtypeCodeSet : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var source = new HashObject();
            // Only these six keys reach the page, and any other parameters are dropped.
            source["BTypeID"] = pageParams["BTypeID"];
            source["GoodsID"] = pageParams["GoodsID"];
            source["BTypeName"] = pageParams["BTypeName"];
            source["GoodsName"] = pageParams["GoodsName"];
            source["MGoodsNo"] = pageParams["MGoodsNo"];
            source["GoodsNO"] = pageParams["GoodsNO"];
            Context["DataSource"] = source;
        }
        /// <summary>
        /// 编码设值
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public IResultData SetData(MultPtypeCodeModel model)
        {
            // Saving always goes through Update, whether or not a code already exists for the
            // pair.
            return multPtypeCodeBll.Update(model);
        }
        private IBaseInfo<MultPtypeCodeModel> multPtypeCodeBll = BaseManager.CreateInstall<MultPtypeCodeModel>(BaseInfoType.MultPtypeCodeBLL);
    }
}
