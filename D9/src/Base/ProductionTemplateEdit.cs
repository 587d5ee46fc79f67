/*
 * Drives the production template edit form. Initialize publishes captions, quantity precision, a
 * 500-row cap and permission flags, and picks the edit permission by whether editType is Modify.
 * The bill is loaded through UP_BD_QueryProTempData. Each data web method rebuilds a
 * ProductionTemplateModel from the posted hash plus its Details list, then calls a new
 * ProductionTemplateBLL. SaveData adds or updates, GetInventoryData fills the grid, and
 * initDraftData prepares draft or save-as tables. GetBillLimit answers the draft-permission check
 * from the operator's limits for a given menu.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;

using Galbenia.Web;
using Galbenia.Web.Ajax;
using StructureMap;

using D9.BLL;
using D9.BLL.BaseInfo;
using D9.BLL.BaseInfo.ProductionTemplate;
using D9.Common;
using D9.Interface;
using D9.Interface.Model;
using D9.Model;
using D9.Model.BaseInfo;
using D9.Model.Bill;
using D9.Bill;
using Galbenia.Task;
using Galbenia.Web.Script;

namespace D9.Base
{
    public class ProductionTemplateEdit:D9.Bill.BillPageParent<ProductionTemplateModel>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["LabelStyle"] = D9Settings.LabelStyle;
            Context["Ppt1Caption"] = BLL.SysSet.ConfigData.GeteValue<string>(ConfigKey.颜色名称, "属性一");
            Context["Ppt2Caption"] = BLL.SysSet.ConfigData.GeteValue<string>(ConfigKey.尺码名称, "属性二");
            Context["QtyDit"] = D9DitSettingsSession.GetDitSessionValue().QtyDit;
            Context["MaxRowCount"] = 500;
            // pageParams must carry editType. The value is sent to the client and also chooses the
            // permission checked below.
            Context["editType"] = pageParams["editType"].ToString();
            bool canEdit = false;
            // Modify checks 1430810 and any other value checks 1430710. These are the same keys
            // ProductionTemplate.BindLimit uses for modify and add.
            if (pageParams["editType"].ToString() == "Modify")
            {
                canEdit = D9.BLL.Login.OperatorLimit.GetLimit(1430810);
            }
            else
            {
                canEdit = D9.BLL.Login.OperatorLimit.GetLimit(1430710);
            }
            //判断状态是否能点编辑
            Context["Enable"] = canEdit;

            // 有新增权限才可以另存为
            Context["SaveAsLimit"] = D9.BLL.Login.OperatorLimit.GetLimit(1430710);

            // 草稿权限(暂时用已审核的)
            Context["DraftLimit"] = D9.BLL.Login.OperatorLimit.GetLimit(1410810);
        }

        public override D9.Model.Bill.BillType GetBillType()
        {
            return BillType.ProduceModelBill;
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_BD_QueryProTempData";
        }

        protected override int GetMenuId()
        {
            return 2521;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultData SaveData(HashObject obj)
        {
            ProductionTemplateModel model = new ProductionTemplateModel();
            StringHelper.ConvertFields<ProductionTemplateModel>(obj, model);
            // Detail rows come in under Details as an untyped list. They are attached here, apart
            // from the ConvertFields copy.
            model.DetailList = obj.GetValue<IList>("Details");

            // Only editType Modify updates, and only that path copies BillNo from the request. Any
            // other value adds a new template.
            if (obj.GetValue<string>("editType") == "Modify")
            {
                model.BillNo = obj.GetValue<int>("BillNo");

                return new ProductionTemplateBLL().Update(model);
            }
            else
            {
                return new ProductionTemplateBLL().Add(model);
            }
        }

        /// <summary>
        /// 获取表格数据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetInventoryData(HashObject obj, bool flag)
        {
            ProductionTemplateModel model = new ProductionTemplateModel();
            StringHelper.ConvertFields<ProductionTemplateModel>(obj, model);
            // The grid data is built from the same header-plus-details model as a save. The flag
            // is passed through to the BLL unchanged.
            model.DetailList = obj.GetValue<IList>("Details");
            return new ProductionTemplateBLL().GetInventoryData(model, flag);
        }

        /// <summary>
        /// 判断是否有开草稿权限
        /// </summary>
        /// <param name="menuID"></param>
        /// <returns></returns>
        [WebMethod]
        public bool GetBillLimit(int menuID)
        {
            // User id 1 skips the check and always gets true.
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                return true;
            }
            // The keys of the operator's limits for the menu are scanned. Any key whose text from
            // position 5 onward is 10 grants access: 1430710 yields 10 and passes, while 1430720
            // yields 20 and does not.
            string[] keysArr = D9.BLL.Login.OperatorLimit.GetLimit(D9.BLL.Login.OperatorLimit.LimitKey.MenuID, menuID).Keys.ToArray();
            foreach (var key in keysArr)
            {
                if (key.Substring(5) == "10")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 草稿和另存为赋单单号
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable[] initDraftData(HashObject obj, int type)
        {
            ProductionTemplateModel model = new ProductionTemplateModel();
            StringHelper.ConvertFields<ProductionTemplateModel>(obj, model);
            model.DetailList = obj.GetValue<IList>("Details");

            IResultData resultData = ObjectFactory.GetInstance<IResultData>();

            DataTable[] ary = new DataTable[2];
            // The BLL's array replaces the one allocated just above. It must hold at least two
            // tables, because the first and second are each passed through ConvfactorData and
            // returned in the same positions.
            ary = new ProductionTemplateBLL().initDraftData(model, type);

            ary[0] = ConvfactorData(ary[0]);
            ary[1] = ConvfactorData(ary[1]);
            return ary;
        }

    }
}
