/*
 * Shows the batch records of a goods for selection. On start it fills the page context with
 * display settings, attribute captions and price masking, then loads the batch grid through
 * SelectBatchBLL. If the caller passes an earlier choice, the grid is marked before it is
 * returned. Both the start-up path and the client use the GetBatchData web method for the grid.
 */
using System;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.SysSet;
using D9.BLL.Login;
using Galbenia.Task;
using D9.Common;
using D9.BLL.BaseInfo.TCSelector;
using Galbenia.Web.Ajax;
using System.Data;
using D9.Model;
using Galbenia.Web.Validation.Validators;
using D9.DAL;
using Galbenia.Web.Validation;

namespace D9.Base.TCSelector
{
    [Galbenia.Web.Script.NeedLogin]
    public class SelectBatch : Galbenia.Web.Script.Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            // pageParams can arrive null, so an empty object is created first and the GetValue
            // calls below do not fail.
            if (pageParams == null)
            {
                pageParams = new HashObject();
            }
            pageParams["IsNegative"] = ConfigData.GeteValue<bool>(ConfigKey.K_2220_1_BD_BASESET001_ALLOW_STOCK_MINUS, false, null);
            BindContext();
        }


        private void BindContext()
        {
            NewD9Settings D9Settings = D9DitSettingsSession.GetDitSessionValue();
            Context["DefaultWidth"] = 600;
            Context["DefaultHeight"] = 400;
            Context["IsShowWhsPt"] = ConfigData.GeteValue<bool>(ConfigKey.K_2220_1_WHS001_PPT_SHOW_ON_SEARCH, false, null);
            // A missing CostMethod counts as average price, so prices are hidden unless the caller
            // names another method.
            Context["IsShowPrice"] = pageParams.GetValue<int>("CostMethod", (int)D9Enum.CostMethod.AveragePrice) == (int)D9Enum.CostMethod.AveragePrice ? false : true;
            Context["PriceDit"] = D9Settings.PriceDit;
            Context["QtyDit"] = D9Settings.QtyDit;

            //取配置参数属性显示及属性名称
            Context["Ppt1Name"] = ConfigData.GeteValue<string>(ConfigKey.CP17_PPT1NAME, "属性一", null) + "：";
            Context["Ppt2Name"] = ConfigData.GeteValue<string>(ConfigKey.CP17_PPT2NAME, "属性二", null) + "：";
            Context["ShowPpt"] = ConfigData.GeteValue<bool>(ConfigKey.K_2220_1_BD_BASESET001_PPT_SHOW_ON_SEARCH, false, null);
            Context["IsOnlyBatch"] = pageParams.GetValue<bool>("IsOnlyBatch", false);

            Context["MainData"] = pageParams;
            // The same pageParams, now including IsNegative, is used both as the form data and as
            // the batch query filter.
            Context["gridData"] = GetBatchData(pageParams);

            #region 设置成本与售价NA
            //设置成本与售价NA，当功能权限关闭时写死****   
            bool IsPriceViewJur = (SessionManager.GetLoginUser().UserId == 1) || OperatorLimit.GetLimit(1131610);
            // Costs are masked unless the user has ID 1 or holds operator limit 1131610.
            Context["CostText"] = IsPriceViewJur ? "" : "******";
            #endregion
        }

        [WebMethodAttribute]
        public DataTable GetBatchData(IHashObject param)
        {
            DataTable dt = new DataTable();
            // The grid comes from SelectBatchBLL and is then passed through SelectBatchData to
            // mark the earlier choice.
            dt = new SelectBatchBLL().GetBatchData(param);
            return SelectBatchData(dt, param);
        }


        /// <summary>
        /// 标记已经录入的批次记录，包含属性和货位
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        private DataTable SelectBatchData(DataTable dt, IHashObject queryParams)
        {
            // Without IsSelectBatch the grid is returned unmarked.
            if (!queryParams.GetValue<bool>("IsSelectBatch", false))
                return dt;
            bool IsOnlyBatch = queryParams.GetValue<bool>("IsOnlyBatch", false); //是否仅选择批次
            DataColumn dc = new DataColumn("multi", typeof(bool));  //是否多选
            // The multi column exists only in only-batch mode, and only that mode writes it below.
            if (IsOnlyBatch)
                dt.Columns.Add(dc);
            // When IsSelectBatch is true, SelectBatchData must be present, because its fields are
            // read without a null check.
            IHashObject SelectBatchData_0150324 = queryParams.GetValue<IHashObject>("SelectBatchData", null);
            decimal Qty = queryParams.GetValue<decimal>("Qty", decimal.Zero);
            int CostMethod = queryParams.GetValue<int>("CostMethod", (int)D9Enum.CostMethod.AveragePrice);
            string BatchNumber = SelectBatchData_0150324.GetValue<string>("BatchNumber", string.Empty);
            string ProductDate = SelectBatchData_0150324.GetValue<string>("ProductDate", string.Empty);
            string EndDate = SelectBatchData_0150324.GetValue<string>("EndDate", string.Empty);
            decimal CostPrice = SelectBatchData_0150324.GetValue<decimal>("CostPrice", decimal.Zero);

            foreach (DataRow row in dt.Rows)
            {
                string dbBatchNumber = row["BatchNumber"].ToString();
                string dbProductDate = row["ProductDate"].ToString();
                string dbEndDate = row["EndDate"].ToString();
                decimal dbCostPrice = Convert.ToDecimal(row["CostPrice"].ToString());
                // Average price matches on batch number, production date and end date, compared as
                // strings, so the passed values must be formatted exactly as the row values print.
                // Price FIFO also requires an equal cost price. Any other cost method marks
                // nothing.
                if (CostMethod == (int)D9Enum.CostMethod.AveragePrice &&
                    BatchNumber == dbBatchNumber && ProductDate == dbProductDate && EndDate == dbEndDate)
                {
                    if (IsOnlyBatch)
                    {
                        row["multi"] = true;
                    }
                    else
                    {
                        row["OutQty"] = Qty;
                    }
                    // The loop stops at the first match, so at most one row is marked.
                    break;
                }
                else if (CostMethod == (int)D9Enum.CostMethod.PriceFIFO &&
                    BatchNumber == dbBatchNumber && ProductDate == dbProductDate && EndDate == dbEndDate && CostPrice == dbCostPrice)
                {
                    if (IsOnlyBatch)
                    {
                        row["multi"] = true;
                    }
                    else
                    {
                        row["OutQty"] = Qty;
                    }
                    break;
                }
            }

            return dt;
        }

    }
}
