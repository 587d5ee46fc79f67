/*
 * Unit-of-measure list page. Initialize loads paged grid data from the unit BLL using an empty
 * filter object and stores client width and height, passing 1000 and 700 to those lookups.
 * DeleteData removes one unit by Id and returns the BLL result unchanged.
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

namespace D9.Base
{
    /// <summary>
    /// 计量单位管理
    /// </summary>
    public class UnitCommonList : BasePageParent
    {

        public override void Initialize()
        {
            base.Initialize();
            var dataSorce = new HashObject();
            Context["GridDataSource"] = BaseManager.CreateInstall<UnitCommonModel>(BaseInfoType.UnitCommonListBLL).PageDataSource<IHashObject>(dataSorce);
            Context["DefaultWidth"] = base.Context.GetClientWidth(1000);
            Context["DefaultHeight"] = base.Context.GetClientHeight(700);
        }

        [WebMethod]
        public IResultData DeleteData(IHashObject obj)
        {
            var model = new UnitCommonModel();
            // A missing Id becomes 0 and is still passed to Delete.
            model.Id = obj.GetValue<int>("Id", 0);
            return BaseManager.CreateInstall<UnitCommonModel>(BaseInfoType.UnitCommonListBLL).Delete(model);
        }

        protected override int GetMenuId()
        {
            return 2528;
        }
    }
}
