/*
 * Prepares the stock adjustment edit page for one warehouse and goods pair. On initialization it
 * reads the stock row for the WhsID and GoodsID page parameters and writes its quantity and ids
 * back into pageParams. It then loads grid data and sets caption and flag values from
 * configuration and from the goods' property counts. The two web methods hand client data directly
 * to business objects for saving and for ExactPTtype.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

using D9.Model;
using D9.BLL;
using D9.DAL;
using D9.Common;
using D9.BLL.SysSet;
using D9.BLL.Bill;


namespace D9.Report.Stock
{
    [NeedLogin]
    public class AdjustWhsPtEdit : Page
    {
        #region 逻辑部分
        public override void Initialize()
        {
            base.Initialize();
            IniForm();
        }

        private void IniForm()
        {
            AdjustWhsPtBLL awpb = new AdjustWhsPtBLL();
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.PropertyOneName, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.PropertyTwoName, "属性二");
            // WhsID and GoodsID must be in pageParams and parse as integers, or Convert throws
            // before anything else is set.
            DataRow dr = awpb.GetGoodsStockQty(Convert.ToInt32(pageParams["WhsID"].ToString()),
                                                   Convert.ToInt32(pageParams["GoodsID"].ToString()));
            // With no stock row, Qty, StockID and GoodsID all become 0, so the grid and GetPptNum
            // calls below run with GoodsID 0.
            if (dr == null)
            {
                pageParams["Qty"] = 0;
                pageParams["StockID"] = 0;
                pageParams["GoodsID"] = 0;
            }
            else
            {
                pageParams["Qty"]=dr["Qty"];
                pageParams["StockID"]=dr["StockID"];
                pageParams["GoodsID"]=dr["GoodsID"];
            }
            // AllQty starts equal to the current stock quantity.
            pageParams["AllQty"] = pageParams["Qty"];
            Context["DataSource"] = this.pageParams;
            Context["GridDataSource"] =  awpb.GetGridData(Convert.ToInt32(pageParams["WhsID"].ToString()),
                                                   Convert.ToInt32(pageParams["GoodsID"].ToString()));
            // Both property flags come from the same PropertyM switch; the GetPptNum checks below
            // can only turn them off, never on.
            Context["HasPpt1Limit"] = ConfigData.GeteValue<int>(ConfigKey.PropertyM, 0) == 1;
            Context["HasPpt2Limit"] = ConfigData.GeteValue<int>(ConfigKey.PropertyM, 0) == 1;
            Context["HasWhsPt"] = ConfigData.GeteValue<int>(ConfigKey.HasWhsPt, 0) == 1;
            // When both switches are 0, the final else gives the same caption as when both are 1.
            if (ConfigData.GeteValue<int>(ConfigKey.PropertyM, 0) == 1 && ConfigData.GeteValue<int>(ConfigKey.HasWhsPt, 0) == 1)
            {
                Context["CaptionText"] = "属性货位调整";
            }
            else if (ConfigData.GeteValue<int>(ConfigKey.PropertyM, 0) == 1 && ConfigData.GeteValue<int>(ConfigKey.HasWhsPt, 0) == 0)
            {
                Context["CaptionText"] = "属性调整";
            }
            else if (ConfigData.GeteValue<int>(ConfigKey.PropertyM, 0) == 0 && ConfigData.GeteValue<int>(ConfigKey.HasWhsPt, 0) == 1)
            {
                Context["CaptionText"] = "货位调整";
            }
            else
            {
                Context["CaptionText"] = "属性货位调整";
            }
            // Only the first row is read, so GetPptNum must return at least one row or indexing
            // throws.
            DataTable dt = awpb.GetPptNum(Convert.ToInt32(pageParams["GoodsID"].ToString()));
            if (dt.Rows[0]["Ppt1"].ToString() == "0")
            {
                Context["HasPpt1Limit"] = false;
            }
            if (dt.Rows[0]["Ppt2"].ToString() == "0")
            {
                Context["HasPpt2Limit"] = false;
            }
            // OnlyView is false only when all three flags are false; any single true flag makes it
            // true.
            if ((bool)Context["HasPpt1Limit"] == false && (bool)Context["HasPpt2Limit"] == false && (bool)Context["HasWhsPt"] == false)
            {
                Context["OnlyView"] = false;
            }
            else
            {
                Context["OnlyView"] = true;
            }
            Context["QtyDit"] = D9DitSettingsSession.GetDitSessionValue().QtyDit;
        }
        #endregion

        #region 保存
        [WebMethod]
        public bool Save(IHashObject obj)
        {
            AdjustWhsPtBLL awpb = new AdjustWhsPtBLL();
            return awpb.Save(obj);
        }
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactPTtype(IHashObject pageParam)
        {
            BillParentBLL billBll = new BillParentBLL();
            return billBll.ExactPTtype(pageParam);
        }
        #endregion
    }
}
