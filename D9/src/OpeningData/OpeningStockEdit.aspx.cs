/*
 * Edits the opening stock of one goods item in one warehouse. Initialize works out three flags
 * from configuration and page parameters: property mode, warehouse positions and cost method. It
 * then loads any existing stock record and its detail rows into the page's parameter object, adds
 * edit rights, serials and the default warehouse position, and exposes the object as
 * Context["obj"]. GetData must run before the serial step, because only GetData sets StockID and
 * details.
 */
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Bill;
using D9.BLL.Login;
using D9.BLL.OpeningData;
using D9.BLL.SysSet;
using D9.Common;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model;
using D9.Model.OpeningData;
using StructureMap;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace D9.OpeningData
{
    [NeedLogin]
    public class OpeningStockEdit : Galbenia.Web.Script.Page
    {
        private D9.Interface.BLL.IOpeningData<OpeningStockModel> stock = D9.BLL.OpeningData.OpeningManager.CreateInstall<OpeningStockModel>(OpeningDataType.Stock);

        public override void Initialize()
        {
            base.Initialize();
            // This cast does not copy, so every write to obj below also changes pageParams.
            IHashObject obj = (HashObject)pageParams;
            // Property mode needs the Ppt1Status setting and a PptGroupID other than "0";
            // PptGroupID must be present in the parameters.
            bool PropertyM = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.Ppt1Status, false, null) && obj["PptGroupID"].ToString() != "0";
            bool HasWhsPt = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.WhsPtStatus, false, null);

            Context["DateType"] = obj["DateType"].ToString();
            Context["ValidDays"] = obj["ValidDays"].ToString();
            Context["NearbyDays"] = obj["NearbyDays"].ToString();

            // A CostMethod value of "1" means true, and every other value means false.
            Context["CostMethod"] = obj["CostMethod"].ToString() == "1" ? true : false;
            bool CostMethod = obj["CostMethod"].ToString() == "1" ? true : false;

            InitContextData(PropertyM, HasWhsPt, CostMethod);
            
            GetData(obj);
            
            bool IsOpenAccount = stock.IsOpenAccount();
            bool HasOption = D9.BLL.SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1130310);
            // Unlike the other pages, CanModify is stored on the edited object rather than
            // directly in Context.
            obj["CanModify"] = HasOption && !IsOpenAccount;

            // This is exactly the case where GridVisible is false. When a stored record exists,
            // the first detail row's serials are lifted onto the object, which requires details to
            // contain at least one row.
            if (!PropertyM && !HasWhsPt && CostMethod && obj.ContainsKey("StockID"))
            {
                obj["Serials"] = ((HashObjectList)obj["details"])[0]["Serials"];
            }

            // The default-position lookup runs twice with the same arguments, once for the id and
            // once for the name.
            obj["defaultWhsPtID"]= GetDefultWhsPt(Convert.ToInt32(obj["GoodsID"]), Convert.ToInt32(obj["WhsID"]))["WhsPtID"];
            obj["defaultWhsPtName"] = GetDefultWhsPt(Convert.ToInt32(obj["GoodsID"]), Convert.ToInt32(obj["WhsID"]))["WhsPtName"];
            
            Context["obj"] = obj;
            D9.Model.D9ZTInfoModel ztInfo = D9.BLL.LoginHelper.GetD9ZtInfo(SessionManager.ConnectionString);
            Context["IsBaseVersion"] = int.Parse(ztInfo.VersionCategory) > 1 ? true : false;
            //商品单位必录
            Context["MustRecordedSubUnit"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.MustRecordedSubUnit);

            // Grid configuration is allowed for user id 1 or holders of operator limit 1712210.
            Context["IsCanConfigGrid"] = D9.BLL.SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1712210);
        }
        /// <summary>
        /// Publishes the mode flags, property captions and decimal places the client needs for
        /// layout and rounding.
        /// </summary>
        private void InitContextData(bool PropertyM, bool HasWhsPt, bool CostMethod)
        {
            NewD9Settings ditSetting = D9DitSettingsSession.GetDitSessionValue();

            Context["PropertyM"] = PropertyM;
            Context["HasWhsPt"] = HasWhsPt;
            // The detail grid is hidden only when property mode and warehouse positions are both
            // off and CostMethod is on; for example, false, false and true gives false.
            Context["GridVisible"] = PropertyM || HasWhsPt || !CostMethod;
            // The captions fall back to "属性一" and "属性二" when the settings are not configured.
            Context["Ppt1Caption"] = D9.BLL.SysSet.ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = D9.BLL.SysSet.ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");

            Context["PriceDit"] = ditSetting.PriceDit;
            Context["QtyDit"] = ditSetting.QtyDit;
            Context["TotalDit"] = ditSetting.TotalDit;
        }

        /// <summary>
        /// Looks up the stored record by the GoodsID and WhsID page parameters and copies its
        /// values into data; StockID is set here only when a record is found.
        /// </summary>
        private void GetData(IHashObject data)
        {
            IHashObject find = new HashObject();
            find["GoodsID"] = pageParams["GoodsID"];
            find["WhsID"] = pageParams["WhsID"];
            var result = new OpeningStockBLL().GetStockData(find);
            if (result != null)
            {
                data["StockID"] = result["StockID"];
                data["Qty"] = result["Qty"];
                data["Price"] = result["Price"];
                data["Total"] = result["Total"];
                data["DeputyUnitQty"] = result["DeputyUnitQty"];
                // QueryDetail receives data after StockID has been filled in above.
                data["details"] = stock.QueryDetail(data).Data;
            }
            else
            {
                // With no stored record, details becomes an empty list so the client always gets a
                // list.
                data["details"] = new HashObjectList();
            }

            //是否开启电子序列号
            data["IsSerial"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.ShowSerialInfo) &&
                                (stock as OpeningStockBLL).GetIsSerial(Convert.ToInt32(pageParams["GoodsID"])) == 1 ? true : false;
        }

        [WebMethod]
        public IResultData Save(OpeningStockModel model)
        {
            // Returns Modify's result directly to the client.
            return stock.Modify(model);
        }

        /// <summary>
        /// Packs a limit name and its granted flag into one object.
        /// </summary>
        public IHashObject GetLimitObj(string limitName, bool limit)
        {
            HashObject tmpObj = new HashObject();
            tmpObj["LimitName"] = limitName;
            tmpObj["Limit"] = limit;
            return tmpObj;
        }


        /// <summary>
        /// 精确匹配PT
        /// </summary>
        /// <param name="pageParam"></param>
        /// <returns></returns>
        [NeedSyncProxy, WebMethod]
        public IHashObject ExactPTtype(IHashObject pageParam)
        {
            // Delegates exact PT matching to BillParentBLL.
            return new BillParentBLL().ExactPTtype(pageParam);
        }

        /// <summary>
        /// 获取默认库位信息
        /// </summary>
        /// <param name="GoodsID"></param>
        /// <param name="WhsID"></param>
        /// <returns></returns>
        public IHashObject GetDefultWhsPt(int GoodsID, int WhsID)
        {
            // Relies on the Stock opening-data instance being an OpeningStockBLL; the as cast
            // gives null for any other type.
            return (stock as OpeningStockBLL).GetDefultWhsPt(GoodsID, WhsID);
        }
    }
}
