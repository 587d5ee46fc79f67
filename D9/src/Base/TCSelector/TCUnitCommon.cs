/*
 * Unit-of-measure picker page: it puts the unit list from UnitCommonListBLL into Context as
 * gridData when initialized, and GetData returns the same list.
 */
using Galbenia.Web.Script;
using System.Web.Script.Serialization;
using System.Data;

using D9.BLL;
using D9.Common;
using Galbenia.Web;
using D9.Interface.Model;
using Galbenia.Web.Ajax;
using D9.BLL.BaseInfo;
using D9.Model.BaseInfo;

namespace D9.Base.TCSelector
{
    /// <summary>
    /// 计量单位选择器
    /// </summary>
    [NeedLogin]
    public class TCUnitCommon : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // A null pageParams is replaced with an empty HashObject, so later lookups on it do
            // not hit null.
            if (this.pageParams == null)
            {
                pageParams = new HashObject();
            }
            Context["gridData"] = GetData();
        }

        [WebMethod]
        public System.Data.DataTable GetData()
        {
            return new BLL.BaseInfo.UnitCommonListBLL().GetData();
        }
    }
}
