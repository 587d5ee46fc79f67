/*
 * Edit form for one unit of measure. Initialize copies the Id and edit type from the page
 * parameters into Context, plus the code, name and remark when editing an existing unit. SaveData
 * builds a UnitCommonModel from the posted fields and sends it to the unit BLL as either an add or
 * an update.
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
    /// 计量单位维护
    /// </summary>
    [NeedLogin]
    public class UnitCommonEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var dataSorce = new HashObject();
            dataSorce["Id"] = this.pageParams["Id"].ToString();
            dataSorce["edittype"] = this.pageParams["edittype"].ToString();
            // Only "Modify" carries existing values; any other edit type opens the form with just
            // Id and edittype.
            if (this.pageParams["edittype"].ToString() == "Modify")
            {
                dataSorce["code"] = this.pageParams["code"].ToString();
                dataSorce["name"] = this.pageParams["name"].ToString();
                dataSorce["remark"] = this.pageParams["remark"].ToString();
             }

            Context["UnitCommonDataSorce"] = dataSorce;
        }

        /// <summary>
        /// 保存计量单位信息
        /// </summary> 
        [WebMethod]
        public bool SaveData(IHashObject obj)
        {
            var model = new UnitCommonModel();
            model.UnitCode = obj.GetValue("code", "");
            model.UnitName = obj.GetValue("name", "");
            model.Remark = obj.GetValue("remark", string.Empty);
            bool result = false;
            //新增
            if (obj.GetValue<string>("edittype") == "New")
            {
                result = BaseManager.CreateInstall<UnitCommonModel>(BaseInfoType.UnitCommonListBLL).Add(model).IsSuccess;
            }
            else//修改
            {
                model.Id = obj.GetValue<int>("Id", 0);
                result = BaseManager.CreateInstall<UnitCommonModel>(BaseInfoType.UnitCommonListBLL).Update(model).IsSuccess;
            }
            // Only the IsSuccess flag of the BLL result is returned to the caller.
            return result;
        }
    }
}
