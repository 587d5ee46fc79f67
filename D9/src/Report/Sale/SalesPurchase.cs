/*
 * Drives a paged report whose filters include conditions on sales, completed and purchased
 * quantities, plus a totals row and two web methods. DataSource turns request parameters into the
 * arguments of a detail procedure and a sum procedure; both delegates send the same list,
 * including a date range widened to whole days and a SQL condition fragment from GetNotSttOrPur.
 * GetNotStt and GetNotPur each join the conditions chosen by their own Stt_ flags with OR, and
 * GetNotSttOrPur wraps each non-empty group in AND ( ... ). Save hands a bill to the BuyPchBillBLL
 * held in the bll field, and GetSaleBillLimit answers a permission lookup for the client.
 */
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.BLL.Report.Buy;
using D9.BLL.SysSet;
using D9.Interface.Model;
using D9.Model;
using D9.Report.Buy;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Galbenia.Web.Ajax;

namespace D9.Report.Sale
{
    /// <summary>
    /// 购销进存
    /// </summary>
    public class SalesPurchase : ReportParent
    {
        /// <summary>
        /// The first delegate returns the page of detail rows and the second the totals; unlike
        /// SaleInvoiceQuery there is no run-condition delegate, so the query runs whenever the grid
        /// asks.
        /// </summary>
        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(this.pageParams,
                (queryParam, task) =>
                {
                    // Both dates default to today. A time is appended so the range covers whole
                    // days: a start D becomes D 00:00:00 and an end D becomes D 23:59:59, so the
                    // parameter must hold a date with no time part or the parse fails.
                    string date = DateTime.Now.Date.ToString("yyyy-MM-dd");
                    DateTime BillStratTime = Convert.ToDateTime(queryParam.GetValue("BillStratTime", date).ToString() + " 00:00:00");
                    DateTime BillEndTime = Convert.ToDateTime(queryParam.GetValue("BillEndTime", date).ToString() + " 23:59:59");
                    IResultData data = StructureMap.ObjectFactory.GetInstance<IResultData>();
                    task.AddParameter("@PageNo", queryParam.GetValue("PageNo", 1));
                    task.AddParameter("@PageSize", queryParam.GetValue("PageSize", 15));
                    task.AddParameter("@BillStratTime", BillStratTime);
                    task.AddParameter("@BillEndTime", BillEndTime);
                    task.AddParameter("@BillCode", queryParam.GetValue("BillCode", ""));
                    task.AddParameter("@BillCodeMatch", queryParam.GetValue("BillCodeMatch", 0));
                    task.AddParameter("@BTypeID", queryParam.GetValue("BTypeID", ""));
                    task.AddParameter("@BtypeTypeID", queryParam.GetValue("BtypeTypeID", 0));
                    task.AddParameter("@DeptID", queryParam.GetValue("DeptID", ""));
                    task.AddParameter("@ElyID", queryParam.GetValue("ElyID", ""));
                    task.AddParameter("@WhsID", queryParam.GetValue("WhsID", ""));
                    task.AddParameter("@GoodsTypeID", queryParam.GetValue("GoodsTypeID", 0));
                    task.AddParameter("@GoodsNo", queryParam.GetValue("GoodsNo", ""));
                    task.AddParameter("@GoodsNoMatch", queryParam.GetValue("GoodsNoMatch", 0));
                    task.AddParameter("@GoodsName", queryParam.GetValue("GoodsName", ""));
                    task.AddParameter("@GoodsNameMatch", queryParam.GetValue("GoodsNameMatch", 0));
                    task.AddParameter("@Model", queryParam.GetValue("Model", ""));
                    task.AddParameter("@ModelMatch", queryParam.GetValue("ModelMatch", 0));
                    task.AddParameter("@GoodsAbbName", queryParam.GetValue("GoodsAbbName", ""));
                    task.AddParameter("@AbbNameMatch", queryParam.GetValue("AbbNameMatch", 0));
                    task.AddParameter("@Brand", queryParam.GetValue("Brand", ""));
                    task.AddParameter("@BrandMatch", queryParam.GetValue("BrandMatch", 0));
                    task.AddParameter("@Spec", queryParam.GetValue("Spec", ""));
                    task.AddParameter("@SpecMatch", queryParam.GetValue("SpecMatch", 0));
                    task.AddParameter("@BarCode", queryParam.GetValue("BarCode", ""));
                    task.AddParameter("@BarCodeMatch", queryParam.GetValue("BarCodeMatch", 0));
                    task.AddParameter("@Summary", queryParam.GetValue("Summary", ""));
                    task.AddParameter("@SummaryMatch", queryParam.GetValue("SummaryMatch", 0));
                    task.AddParameter("@Description", queryParam.GetValue("Description", ""));
                    task.AddParameter("@DescriptionMatch", queryParam.GetValue("DescriptionMatch", 0));
                    task.AddParameter("@Remark", queryParam.GetValue("Remark", ""));
                    task.AddParameter("@RemarkMatch", queryParam.GetValue("RemarkMatch", 0));
                    // Gift, StopTag and IsDraft default to 2 and AuditStatus to 10 rather than 0;
                    // these values pass to the procedure unchanged.
                    task.AddParameter("@Gift", queryParam.GetValue("Gift", 2));
                    // A SQL condition fragment, or null when no Stt_ flag is set.
                    task.AddParameter("@NotSttOrPur", GetNotSttOrPur(queryParam));
                    task.AddParameter("@StopTag", queryParam.GetValue("StopTag", 2));
                    task.AddParameter("@AuditStatus", queryParam.GetValue("AuditStatus", 10));
                    task.AddParameter("@IsDraft", queryParam.GetValue("IsDraft", 2));
                    task.AddParameter("@FirstOrder", queryParam.GetValue("FirstOrder", 0));
                    task.AddParameter("@FirstType", queryParam.GetValue("FirstType", 0));
                    task.AddParameter("@AgainOrder", queryParam.GetValue("AgainOrder", 0));
                    task.AddParameter("@AgainType", queryParam.GetValue("AgainType", 0));
                    // The operator id comes from the session, not the request.
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    var dt = task.ExecuteProcedure("UP_PD_QuerySalesPurchase");//明细
                    data.Data = dt;

                    return data;
                }
                ,
                (queryParam, task) =>
                {
                    string date = DateTime.Now.Date.ToString("yyyy-MM-dd");
                    DateTime BillStratTime = Convert.ToDateTime(queryParam.GetValue("BillStratTime", date).ToString() + " 00:00:00");
                    DateTime BillEndTime = Convert.ToDateTime(queryParam.GetValue("BillEndTime", date).ToString() + " 23:59:59");
                    IHashObject aggregate = new HashObject();
                    // Same parameter list as the detail query, paging included; keep the two lists
                    // identical so the totals cover the same filtered rows.
                    task.AddParameter("@PageNo", queryParam.GetValue("PageNo", 1));
                    task.AddParameter("@PageSize", queryParam.GetValue("PageSize", 15));
                    task.AddParameter("@BillStratTime", BillStratTime);
                    task.AddParameter("@BillEndTime", BillEndTime);
                    task.AddParameter("@BillCode", queryParam.GetValue("BillCode", ""));
                    task.AddParameter("@BillCodeMatch", queryParam.GetValue("BillCodeMatch", 0));
                    task.AddParameter("@BTypeID", queryParam.GetValue("BTypeID", ""));
                    task.AddParameter("@BtypeTypeID", queryParam.GetValue("BtypeTypeID", 0));
                    task.AddParameter("@DeptID", queryParam.GetValue("DeptID", ""));
                    task.AddParameter("@ElyID", queryParam.GetValue("ElyID", ""));
                    task.AddParameter("@WhsID", queryParam.GetValue("WhsID", ""));
                    task.AddParameter("@GoodsTypeID", queryParam.GetValue("GoodsTypeID", 0));
                    task.AddParameter("@GoodsNo", queryParam.GetValue("GoodsNo", ""));
                    task.AddParameter("@GoodsNoMatch", queryParam.GetValue("GoodsNoMatch", 0));
                    task.AddParameter("@GoodsName", queryParam.GetValue("GoodsName", ""));
                    task.AddParameter("@GoodsNameMatch", queryParam.GetValue("GoodsNameMatch", 0));
                    task.AddParameter("@Model", queryParam.GetValue("Model", ""));
                    task.AddParameter("@ModelMatch", queryParam.GetValue("ModelMatch", 0));
                    task.AddParameter("@GoodsAbbName", queryParam.GetValue("GoodsAbbName", ""));
                    task.AddParameter("@AbbNameMatch", queryParam.GetValue("AbbNameMatch", 0));
                    task.AddParameter("@Brand", queryParam.GetValue("Brand", ""));
                    task.AddParameter("@BrandMatch", queryParam.GetValue("BrandMatch", 0));
                    task.AddParameter("@Spec", queryParam.GetValue("Spec", ""));
                    task.AddParameter("@SpecMatch", queryParam.GetValue("SpecMatch", 0));
                    task.AddParameter("@BarCode", queryParam.GetValue("BarCode", ""));
                    task.AddParameter("@BarCodeMatch", queryParam.GetValue("BarCodeMatch", 0));
                    task.AddParameter("@Summary", queryParam.GetValue("Summary", ""));
                    task.AddParameter("@SummaryMatch", queryParam.GetValue("SummaryMatch", 0));
                    task.AddParameter("@Description", queryParam.GetValue("Description", ""));
                    task.AddParameter("@DescriptionMatch", queryParam.GetValue("DescriptionMatch", 0));
                    task.AddParameter("@Remark", queryParam.GetValue("Remark", ""));
                    task.AddParameter("@RemarkMatch", queryParam.GetValue("RemarkMatch", 0));
                    task.AddParameter("@Gift", queryParam.GetValue("Gift", 2));
                    task.AddParameter("@NotSttOrPur", GetNotSttOrPur(queryParam));
                    task.AddParameter("@StopTag", queryParam.GetValue("StopTag", 2));
                    task.AddParameter("@AuditStatus", queryParam.GetValue("AuditStatus", 10));
                    task.AddParameter("@IsDraft", queryParam.GetValue("IsDraft", 2));
                    task.AddParameter("@FirstOrder", queryParam.GetValue("FirstOrder", 0));
                    task.AddParameter("@FirstType", queryParam.GetValue("FirstType", 0));
                    task.AddParameter("@AgainOrder", queryParam.GetValue("AgainOrder", 0));
                    task.AddParameter("@AgainType", queryParam.GetValue("AgainType", 0));
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    var sumdt = task.ExecuteProcedure("UP_PD_QuerySalesPurchaseSum");//红蓝单金额合计
                    // Totals are filled only when a row comes back; otherwise the hash is returned
                    // empty and none of the keys exist.
                    if (sumdt != null && sumdt.Rows.Count > 0)
                    {
                        // For each sum column an empty or DBNull value, whose ToString is empty,
                        // is first written back into the row as 0, then formatted with N2 and
                        // parsed again, which rounds to two decimals under the current culture:
                        // 1234.567 becomes "1,234.57" and then 1234.57. Result keys drop the Sum
                        // suffix, e.g. BSQtySum goes to BSQty.
                        aggregate["BSQty"] = decimal.Parse(string.Format("{0:N2}", sumdt.Rows[0]["BSQtySum"] = string.IsNullOrEmpty(sumdt.Rows[0]["BSQtySum"].ToString()) ? 0 : sumdt.Rows[0]["BSQtySum"])); ;
                        aggregate["TaxTotal"] = decimal.Parse(string.Format("{0:N2}", sumdt.Rows[0]["TaxTotalSum"] = string.IsNullOrEmpty(sumdt.Rows[0]["TaxTotalSum"].ToString()) ? 0 : sumdt.Rows[0]["TaxTotalSum"]));
                        aggregate["ComQty"] = decimal.Parse(string.Format("{0:N2}", sumdt.Rows[0]["ComQtySum"] = string.IsNullOrEmpty(sumdt.Rows[0]["ComQtySum"].ToString()) ? 0 : sumdt.Rows[0]["ComQtySum"]));
                        aggregate["ComTotal"] = decimal.Parse(string.Format("{0:N2}", sumdt.Rows[0]["ComTotalSum"] = string.IsNullOrEmpty(sumdt.Rows[0]["ComTotalSum"].ToString()) ? 0 : sumdt.Rows[0]["ComTotalSum"]));
                        aggregate["NotDeliverQty"] = decimal.Parse(string.Format("{0:N2}", sumdt.Rows[0]["NotDeliverQtySum"] = string.IsNullOrEmpty(sumdt.Rows[0]["NotDeliverQtySum"].ToString()) ? 0 : sumdt.Rows[0]["NotDeliverQtySum"]));
                        aggregate["NotDeliverTotal"] = decimal.Parse(string.Format("{0:N2}", sumdt.Rows[0]["NotDeliverTotalSum"] = string.IsNullOrEmpty(sumdt.Rows[0]["NotDeliverTotalSum"].ToString()) ? 0 : sumdt.Rows[0]["NotDeliverTotalSum"]));
                        aggregate["PchBSQty"] = decimal.Parse(string.Format("{0:N2}", sumdt.Rows[0]["PchBSQtySum"] = string.IsNullOrEmpty(sumdt.Rows[0]["PchBSQtySum"].ToString()) ? 0 : sumdt.Rows[0]["PchBSQtySum"]));
                        aggregate["PchTaxToTal"] = decimal.Parse(string.Format("{0:N2}", sumdt.Rows[0]["PchTaxToTalSum"] = string.IsNullOrEmpty(sumdt.Rows[0]["PchTaxToTalSum"].ToString()) ? 0 : sumdt.Rows[0]["PchTaxToTalSum"]));
                        aggregate["NotPchQty"] = decimal.Parse(string.Format("{0:N2}", sumdt.Rows[0]["NotPchQtySum"] = string.IsNullOrEmpty(sumdt.Rows[0]["NotPchQtySum"].ToString()) ? 0 : sumdt.Rows[0]["NotPchQtySum"]));
                        aggregate["NotPchTotal"] = decimal.Parse(string.Format("{0:N2}", sumdt.Rows[0]["NotPchTotalSum"] = string.IsNullOrEmpty(sumdt.Rows[0]["NotPchTotalSum"].ToString()) ? 0 : sumdt.Rows[0]["NotPchTotalSum"]));
                        aggregate["HasPurQty"] = decimal.Parse(string.Format("{0:N2}", sumdt.Rows[0]["HasPurQtySum"] = string.IsNullOrEmpty(sumdt.Rows[0]["HasPurQtySum"].ToString()) ? 0 : sumdt.Rows[0]["HasPurQtySum"]));
                        aggregate["HasPurTotal"] = decimal.Parse(string.Format("{0:N2}", sumdt.Rows[0]["HasPurTotalSum"] = string.IsNullOrEmpty(sumdt.Rows[0]["HasPurTotalSum"].ToString()) ? 0 : sumdt.Rows[0]["HasPurTotalSum"]));
                    }
                    return aggregate;
                });
        }
        /// <summary>
        /// Combines the two status groups into one fragment that begins with AND: with Stt_1, Stt_4
        /// and Stt_2 set the result is " AND ( ComQty=0 OR ComQty&gt;=BSQty ) AND ( PchBSQty=0 )".
        /// When only one group is non-empty it is wrapped alone; when both are empty the method
        /// returns null, not an empty string.
        /// </summary>
        public static string GetNotSttOrPur(IHashObject queryParam)
        {
            // Both templates hold the same text, so wrapping the purchase group with addComplete
            // in the else branch gives the same output addPurComplete would.
            string addComplete = @" AND ( {0} )";
            string addPurComplete = @" AND ( {0} )";
            string notStr = null;
            string notSttStr = GetNotStt(queryParam);
            string notPurStr = GetNotPur(queryParam);
            if (notSttStr != "" && notPurStr != "")
            {
                notStr = string.Format(addComplete, notSttStr) + string.Format(addPurComplete, notPurStr);
            }
            else
            {
                if (notSttStr != "")
                {
                    notStr = string.Format(addComplete, notSttStr);
                }
                else if (notPurStr != "")
                {
                    notStr = string.Format(addComplete, notPurStr);
                }
            }
            return notStr;
        }
        /// <summary>
        /// Builds the ComQty part from Stt_1, Stt_0 and Stt_4, in that order; a flag counts only
        /// when its value is exactly 1, and a missing key counts as 0. Several conditions are
        /// joined with OR, so a row passes if it meets any chosen status; no flag set yields an
        /// empty string.
        /// </summary>
        public static string GetNotStt(IHashObject queryParam)
        {
            StringBuilder str = new StringBuilder();
            ArrayList strarray = new System.Collections.ArrayList();
            ArrayList paramarray = new System.Collections.ArrayList();

            if (queryParam.GetValue("Stt_1", 0) == 1)
            {
                strarray.Add("ComQty=0");
            }
            if (queryParam.GetValue("Stt_0", 0) == 1)
            {
                // ComQty!=0 keeps this condition apart from ComQty=0, and ComQty<BSQty keeps it
                // apart from ComQty>=BSQty, so the three choices never overlap.
                strarray.Add("(NotDeliverQty>0 AND ComQty<BSQty AND ComQty!=0)");
            }
            if (queryParam.GetValue("Stt_4", 0) == 1)
            {
                strarray.Add("ComQty>=BSQty");
            }
            // One condition is appended as is; several are joined with " OR ", e.g. Stt_0 and
            // Stt_4 give "(NotDeliverQty>0 AND ComQty<BSQty AND ComQty!=0) OR ComQty>=BSQty".
            if (strarray.Count > 0)
            {
                if (strarray.Count == 1)
                {
                    str.Append(strarray[0].ToString());
                }
                else
                {
                    StringBuilder tem = new StringBuilder();

                    for (int i = 0; i < strarray.Count; i++)
                    {
                        if (i > 0)
                        {
                            tem.Append(" OR ");
                        }
                        tem.Append(strarray[i].ToString());
                    }
                    str.Append(tem.ToString());
                }
            }
            return str.ToString();
        }

        /// <summary>
        /// Same scheme as GetNotStt, applied to PchBSQty and driven by Stt_2, Stt_3 and Stt_5.
        /// </summary>
        public static string GetNotPur(IHashObject queryParam)
        {
            StringBuilder str = new StringBuilder();
            ArrayList strarray = new System.Collections.ArrayList();

            if (queryParam.GetValue("Stt_2", 0) == 1)
            {
                strarray.Add("PchBSQty=0");
            }
            if (queryParam.GetValue("Stt_3", 0) == 1)
            {
                // PchBSQty!=0 and PchBSQty< BSQty keep this condition apart from the other two
                // purchase choices.
                strarray.Add("(NotPchQty>0 AND PchBSQty< BSQty AND PchBSQty!=0)");
            }
            if (queryParam.GetValue("Stt_5", 0) == 1)
            {
                strarray.Add("PchBSQty>= BSQty");
            }
            if (strarray.Count > 0)
            {
                if (strarray.Count == 1)
                {
                    str.Append(strarray[0].ToString());
                }
                else
                {
                    StringBuilder tem = new StringBuilder();

                    for (int i = 0; i < strarray.Count; i++)
                    {
                        if (i > 0)
                        {
                            tem.Append(" OR ");
                        }
                        tem.Append(strarray[i].ToString());
                    }
                    str.Append(tem.ToString());
                }
            }
            return str.ToString();
        }


        /// <summary>
        /// Supplies no preset filter values, unlike SaleInvoiceQuery.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            return new HashObject();
        }


        /// <summary>
        /// Passes the bill, its detail lines, whsID, elyID, deptID, billType and the radioPrice and
        /// radioUnit options straight to bll.ProductionPchBill and returns that result unchanged.
        /// </summary>
        [WebMethod]
        public IResultData Save(IList item, IList itemsDetails, int whsID, int elyID, int deptID, int billType,int radioPrice, int radioUnit)
        {
            IResultData result = new ResultData();
    
            #region 保存操作
            return bll.ProductionPchBill(item, itemsDetails, whsID, elyID, deptID, billType, radioPrice, radioUnit);
            #endregion
        }

        /// <summary>
        /// Lets the client ask OperatorLimit about whatever limit id it sends and returns the
        /// boolean answer.
        /// </summary>
        [WebMethod]
        public bool GetSaleBillLimit(int id)
        {
            return OperatorLimit.GetLimit(id);
        }
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Fills the context with the two property captions, using fallback texts when they are not
        /// configured, plus PropertyM and the ShowLimit flag; no grid source or click state is set
        /// here.
        /// </summary>
        public override void InitializeContext()
        {
            var pro1Caption = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            var pro2Caption = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            Context["Ppt1Caption"] = pro1Caption;
            Context["Ppt2Caption"] = pro2Caption;
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM);
            Context["ShowLimit"] = OperatorLimit.GetLimit(1310010);

        }
        public override void InitializeQuery(Galbenia.Task.Task task)
        {

        }

        /// <summary>
        /// Created with each page instance and used only by Save.
        /// </summary>
        BuyPchBillBLL bll = new BuyPchBillBLL();

        protected override int GetMenuId()
        {
            return 1014;
        }

        /// <summary>
        /// Returns a list holding a single config module id.
        /// </summary>
        protected override List<int> GetConfigModuleID()
        {
            List<int> modules = new List<int>();
            modules.Add(20021);
            return modules;
        }
    }
}
