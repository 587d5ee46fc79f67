/*
 * Lists area types of the line type and lets the client delete one. Initialize sets Type to line
 * in the page parameters and asks the shared area-type business object for a paged data source,
 * stored as gridDataSource. Delete copies the posted fields onto a new model and passes it to the
 * same object.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.BaseInfo;
using Galbenia.Web.Script.UI;
using D9.Common;
using D9.Interface.BLL;
using D9.Model.BaseInfo;
using D9.Interface.Model;


namespace D9.Base
{
    public class AreaLine : BasePageParent
    {
        IBaseInfo<AreaTypeModel> areatype = BaseManager.CreateInstall<AreaTypeModel>(BaseInfoType.AreaType);
        public override void  Initialize()
        {
            base.Initialize();
            var obj = this.pageParams;
            obj["Type"] = "line";
            this.Context["gridDataSource"] = this.areatype.PageDataSource<object>(obj);
        }
        protected override int GetMenuId()
        {
            return 2511;
        }
        [Galbenia.Web.Ajax.WebMethod]
        public IResultData Delete(IHashObject data)
        {
            AreaTypeModel model = new AreaTypeModel();
            data.ConvertFields(model);
            return this.areatype.Delete(model);
        }
    }
}
