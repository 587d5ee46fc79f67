/*
 * Builds an attribute selection page. The title comes from one of two config values, chosen by the
 * Type page parameter. The grid rows come from TCAttributeBLL.GetGridData for that Type, GoodsID
 * and PptID.
 */
using System;
using Galbenia.Task;
using Galbenia.Web.Script;
using Galbenia.Web;
using D9.BLL;
using Galbenia.Web.Ajax;
using D9.Model;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Common;
using D9.BLL.Login;
using D9.BLL.Report;
using Galbenia.Web.Script;
using D9.BLL.BaseInfo;
using D9.BLL.SysSet;
using System.Data.SqlClient;
using D9.BLL.BaseInfo.TCSelector;
namespace D9.Base.TCSelector
{
    [NeedLogin]
    public class TCAttribute : Page
    {


        public override void Initialize()
        {
            base.Initialize();
            IniForm();
        }
        private void IniForm()
        {

            TCAttributeBLL attri = new TCAttributeBLL();
            string propTitle = "";
            // Only the exact text "Ppt1" reads 属性一 from the 库存管理 settings; any other Type reads
            // 属性二 from 商品属性.
            if (pageParams["Type"].ToString() == "Ppt1")
            {
                propTitle = ConfigData.GeteValue<string>(ConfigKey.库存管理, "属性一", null);
            }
            else
            {
                propTitle = ConfigData.GeteValue<string>(ConfigKey.商品属性, "属性二", null);
            }
            Context["Title"] = propTitle + "选择";
            Context["Caption"] = propTitle;
            // GoodsID and PptID must be present as integer text; a non-numeric value makes
            // Convert.ToInt32 throw FormatException.
            Context["gridDataSource"] = attri.GetGridData(pageParams["Type"].ToString(), Convert.ToInt32(pageParams["GoodsID"].ToString()), Convert.ToInt32(pageParams["PptID"].ToString()));
        }
    }
}
