/*
 * Builds the serial-number entry and selection page. Initialize first makes sure pageParams
 * exists. BindSysCfg then writes display flags and captions into Context, chosen by InOutType,
 * IsView and system config. BindSnDetailData adds the SnDetail table and Qty to that same
 * pageParams hash, which is published as MainData. The web methods keep no state: each forwards
 * one serial-number lookup or check to a new SNSelectorBLL.
 */
using Galbenia.Web.Script;
using D9.BLL.BaseInfo.TCSelector;
using D9.Common;
using System.Web;
using System.Data;
using Galbenia.Web.Ajax;
using D9.BLL;
using Galbenia.Task;
using D9.BLL.SysSet;
using D9.Model;

namespace D9.Base.TCSelector
{
    [NeedLogin]
    public class SNSelector : Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();

            // pageParams can be null here; replacing it with an empty hash lets the GetValue reads
            // below work on an empty hash instead of null.
            if (pageParams == null)
            {
                pageParams = new HashObject();
            }

            // BindSysCfg runs first because it may rewrite WhsPtName in pageParams;
            // BindSnDetailData then adds SnDetail and Qty to the same hash.
            BindSysCfg();

            BindSnDetailData();

            // MainData is the same hash object, so SnDetail, Qty and WhsPtName written above reach
            // the view through it.
            Context["MainData"] = pageParams;
        }

        /// <summary>
        /// Works in two modes: for InOutType 0 or a view-only page the table is built only from the
        /// passed SerialData; otherwise it starts from the stock serials returned by SNSelectorBLL
        /// and marks the passed ones as selected.
        /// </summary>
        private void BindSnDetailData()
        {
            int inOutType = pageParams.GetValue<int>("InOutType");
            bool isView = pageParams.GetValue<bool>("IsView");

            DataTable snDetailData = new DataTable();

            object[] serialDatas = pageParams.GetValue<object[]>("SerialData");
            if (inOutType == 0 || isView)
            {
                // With no SerialData, Qty is 0 and this branch never sets SnDetail.
                if (serialDatas == null)
                {
                    pageParams["Qty"] = 0;
                    return;
                }

                DataColumn serialCol = new DataColumn("Serial", typeof(string));
                DataColumn remarkCol = new DataColumn("Remark", typeof(string));
                DataColumn whsPtNameCol = new DataColumn("WhsPtName", typeof(string));
                DataColumn batchNumberCol = new DataColumn("BatchNumber", typeof(string));
                DataColumn productDateCol = new DataColumn("ProductDate", typeof(string));
                DataColumn endDateCol = new DataColumn("EndDate", typeof(string));

                snDetailData.Columns.Add(serialCol);
                snDetailData.Columns.Add(remarkCol);
                snDetailData.Columns.Add(whsPtNameCol);
                snDetailData.Columns.Add(batchNumberCol);
                snDetailData.Columns.Add(productDateCol);
                snDetailData.Columns.Add(endDateCol);

                // The foreach casts each SerialData element to IHashObject, so an element of
                // another type throws InvalidCastException.
                foreach (IHashObject data in serialDatas)
                {
                    DataRow row = snDetailData.NewRow();

                    row["Serial"] = data.GetValue<string>("Serial");
                    row["Remark"] = data.GetValue<string>("Remark");
                    row["WhsPtName"] = data.GetValue<string>("WhsPtName");

                    // Batch and dates come from pageParams, not from the serial item, so every row
                    // gets the same three values, or empty strings when they are absent.
                    row["BatchNumber"] = pageParams.GetValue<string>("BatchNumber", string.Empty);
                    row["ProductDate"] = pageParams.GetValue<string>("ProductDate", string.Empty);
                    row["EndDate"] = pageParams.GetValue<string>("EndDate", string.Empty);

                    snDetailData.Rows.Add(row);
                }

                pageParams["SnDetail"] = snDetailData;
                // Qty is the count of passed serials, e.g. three items give Qty 3.
                pageParams["Qty"] = serialDatas.Length;

            }
            else
            {
                snDetailData = new SNSelectorBLL().GetStockSnData(pageParams);
                // Unlike the first branch, the stock table is still published as SnDetail when
                // nothing was passed in.
                if (serialDatas == null)
                {
                    pageParams["Qty"] = 0;
                    pageParams["SnDetail"] = snDetailData;
                    return;
                }

                // MulSelect marks rows already chosen; ColorStt marks rows that were added because
                // their serial was not among the stock rows.
                DataColumn mulSelectCol = new DataColumn("MulSelect", typeof(bool));
                DataColumn colorSttCol = new DataColumn("ColorStt", typeof(bool));

                snDetailData.Columns.Add(mulSelectCol);
                snDetailData.Columns.Add(colorSttCol);

                int repeat = 0;
                foreach (IHashObject data in serialDatas)
                {
                    string serialNo = data.GetValue<string>("Serial");
                    bool inStock = false;
                    // Every stock row is scanned for each passed serial, so the cost grows as
                    // stock rows times passed serials, and a serial matching several rows marks
                    // all of them.
                    foreach (DataRow row in snDetailData.Rows)
                    {
                        string rowNo = row["Serial"].ToString();
                        if (serialNo == rowNo)
                        {
                            row["MulSelect"] = true;
                            inStock = true;
                        }
                    }

                    // A passed serial with no stock match is appended with only Serial and Remark
                    // filled, flagged in both columns, and counted in repeat.
                    if (!inStock)
                    {
                        DataRow row = snDetailData.NewRow();

                        row["Serial"] = data.GetValue<string>("Serial");
                        row["Remark"] = data.GetValue<string>("Remark");
                        row["MulSelect"] = true;
                        row["ColorStt"] = true;

                        snDetailData.Rows.Add(row);
                        repeat += 1;
                    }
                }

                pageParams["SnDetail"] = snDetailData;
                // Qty counts only passed serials found in stock, e.g. 5 passed with 2 not found
                // gives 5 - 2 = 3.
                pageParams["Qty"] = serialDatas.Length - repeat;
            }
        }

        /// <summary>
        /// Fills Context flags that decide which filters, grid columns and captions the view shows,
        /// from InOutType, IsView, two system config switches and pageParams.
        /// </summary>
        private void BindSysCfg()
        {
            int inOutType = pageParams.GetValue<int>("InOutType", 0);
            bool isView = pageParams.GetValue<bool>("IsView");

            // A WhsPtID of 0 is shown with a fixed caption instead of a location name.
            if (pageParams.GetValue<int>("WhsPtID") == 0)
            {
                pageParams["WhsPtName"] = "全部货位";
            }

            // 临时为交易的默认尺寸
            Context["DefaultWidth"] = 600;
            Context["DefaultHeight"] = 500;

            Context["InOutType"] = inOutType;
            Context["MaxRowCount"] = 500;
            Context["IsView"] = isView;

            bool isSnShowPpt = ConfigData.GeteValue<bool>(ConfigKey.Sys_IsSnShowPpt);
            bool isUseWhsPt = ConfigData.GeteValue<bool>(ConfigKey.Base_IsUseWhsPt);
            bool isProperty = pageParams.GetValue<bool>("IsProperty", true);
            int BillTypeID = pageParams.GetValue<int>("BillTypeID", 0);

            // The property captions get a trailing full-width colon only for InOutType 0 and 1;
            // types 2 and 3 use the bare names.
            string con = inOutType == 0 || inOutType == 1 ? "：" : "";
            string ppt1Name = ConfigData.GeteValue<string>(ConfigKey.PptName_Id1, "属性一") + con;
            string ppt2Name = ConfigData.GeteValue<string>(ConfigKey.PptName_Id2, "属性二") + con;


            int whsptID = pageParams.GetValue<int>("WhsPtID");

            // Types 3 and 2 hide the base filters and show a delete column; type 1 hides the
            // delete column and shows a select column unless the page is view-only; any other
            // value, including 0, uses the default block.
            switch (inOutType)
            {
                // 采购入库序列号录入界面
                case 3:
                    Context["ShowBase"] = false;
                    Context["ShowPpt"] = false;
                    Context["ShowWhsPt"] = false;
                    Context["GridShowWhsPt"] = false;
                    Context["GridShowPpt"] = isSnShowPpt;
                    Context["ShowDelCol"] = true;
                    Context["ShowSelectCol"] = false;
                    Context["ShowBillNo"] = true;
                    Context["ShowBatch"] = true;
                    Context["Ppt1Name"] = ppt1Name;
                    Context["Ppt2Name"] = ppt2Name;
                    // A BillTypeID of 102 picks one bill-number caption; every other value gets
                    // the other caption.
                    Context["BCName"] = BillTypeID == 102 ? "采购单号" : "销售单号";
                    Context["Title"] = "序列号录入";
                    Context["DelAllText"] = "删除全部";
                    break;
                // 调拨入库序列号录入界面
                case 2:
                    Context["ShowBase"] = false;
                    Context["ShowPpt"] = false;
                    Context["ShowWhsPt"] = false;
                    Context["GridShowWhsPt"] = isUseWhsPt;
                    Context["GridShowPpt"] = isSnShowPpt;
                    Context["ShowDelCol"] = true;
                    Context["ShowSelectCol"] = false;
                    Context["ShowBillNo"] = false;
                    Context["ShowBatch"] = true;
                    Context["Ppt1Name"] = ppt1Name;
                    Context["Ppt2Name"] = ppt2Name;
                    Context["BCName"] = string.Empty;
                    Context["Title"] = "序列号录入";
                    Context["DelAllText"] = "删除全部";
                    break;
                // 调拨出库序列号选择界面
                case 1:
                    Context["ShowBase"] = true;
                    Context["ShowPpt"] = isSnShowPpt && isProperty;
                    Context["ShowWhsPt"] = isUseWhsPt;
                    // Repeats the location-name rule for type 1: WhsPtID 0 gets the fixed caption,
                    // otherwise the name already in pageParams is kept.
                    pageParams["WhsPtName"] = whsptID == 0 ? "全部货位" : pageParams.GetValue<string>("WhsPtName");
                    Context["GridShowWhsPt"] = isUseWhsPt && !isView;
                    Context["GridShowPpt"] = false;
                    Context["ShowDelCol"] = false;
                    Context["ShowSelectCol"] = !isView;
                    Context["ShowBillNo"] = false;
                    Context["ShowBatch"] = true;
                  
                    Context["Ppt1Name"] = ppt1Name;
                    Context["Ppt2Name"] = ppt2Name;
                    Context["BCName"] = string.Empty;
                    Context["Title"] = "序列号选择";
                    Context["DelAllText"] = "清空选择";
                    break;
                // 序列号选择界面
                default:
                    Context["ShowBase"] = true;
                    Context["ShowPpt"] = isSnShowPpt && isProperty;
                    Context["ShowWhsPt"] = isUseWhsPt;
                    Context["GridShowWhsPt"] = false;
                    Context["GridShowPpt"] = false;
                    // In the default case the delete column is hidden on a view-only page.
                    Context["ShowDelCol"] = !isView;
                    Context["ShowSelectCol"] = false;
                    Context["ShowBillNo"] = false;
                    Context["ShowBatch"] = false;
                    Context["Ppt1Name"] = ppt1Name;
                    Context["Ppt2Name"] = ppt2Name;
                    Context["BCName"] = string.Empty;
                    Context["Title"] = "序列号录入";
                    Context["DelAllText"] = "删除全部";
                    break;
            }
        }


        /// <summary>
        /// Each web method creates a new SNSelectorBLL for the call and returns its result
        /// unchanged.
        /// </summary>
        [WebMethod]
        public IHashObject QuerySerialData(string snNumber)
        {
            return new SNSelectorBLL().QuerySerialData(snNumber);
        }

        [WebMethod]
        public bool CheckIsOnWay(string snNumber)
        {
            // CheckIsOnWay gets 2 here and 1 in CheckSelect; the two methods differ only in that
            // argument.
            return new SNSelectorBLL().CheckIsOnWay(snNumber, 2);
        }

        [WebMethod]
        public bool CheckDeleted(int dId, int billType, string snNumber)
        {
            // Forwards to CheckAgain with a final argument of 1.
            return new SNSelectorBLL().CheckAgain(dId, billType, snNumber, 1);
        }

        [WebMethod]
        public bool CheckSelect(string snNumber)
        {
            return new SNSelectorBLL().CheckIsOnWay(snNumber, 1);
        }

        [WebMethod]
        public DataTable QuerySerialSaleData(string snNumber, int btypeID)
        {
            return new SNSelectorBLL().QuerySerialSaleData(snNumber, btypeID);
        }
        [WebMethod]
        public DataTable QuerySerialBuyData(string snNumber, int btypeID)
        {
            return new SNSelectorBLL().QuerySerialBuyData(snNumber, btypeID);
        }
    }
}
