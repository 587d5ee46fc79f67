/*
 * Builds a two-grid attribute matrix for the first goods in the passed list that uses an attribute
 * group. IniForm picks that goods and fills the page context. It then creates two
 * ColumnExpandQueryPager instances that differ only in GridFlag: gridData2 shows stock quantities
 * and gridData1 has the same cells left blank. In each pager, ExpandColumn names one column per
 * attribute 2 value as Ppt_<id>, and GetItemList fills rows whose keys use that same Ppt_ prefix,
 * drawing the values from stock queries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Task;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.Common;
using D9.BLL;
using System.Data;
using Galbenia.Web.Validation.Validators;
using D9.DAL;
using System.Web;

namespace D9.Base.TCSelector
{
    [global::Galbenia.Web.Script.NeedLogin()]
    public class AttributInput : global::Galbenia.Web.Script.Page
    {

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            IniForm();
        }

        private void IniForm()
        {

            IHashObject obj = null;
            // goodsData must be present in pageParams, because Count is read without a null check;
            // an empty list clears the form and stops.
            IList iList = (IList)pageParams["goodsData"];
            if (iList.Count == 0)
            {
                SetFormDataNull();
                return;
            }
            int goodsCount = 0;
            // billType is optional and defaults to 0; it is stored in Context before any goods is
            // checked.
            int BillType = (pageParams).ContainsKey("billType") ? (int)pageParams["billType"] : 0;      //单据类型参数
            Context["BillType"] = BillType;
            // The first item that passes both skips becomes the form goods, and every item that
            // passes is counted. Example: items A (PptGroupID 0), B and C give obj = B and
            // goodsCount = 2.
            foreach (IHashObject hTmp in iList)
            {
                if (hTmp.GetValue<int>("PptGroupID") == 0)
                    continue;
                if (BillType == (int)D9Enum.BillType.SaleOut && hTmp.GetValue<int>("CostMethod") == (int)D9Enum.CostMethod.AveragePrice) //销售出库单该成本方法的商品，获取属性组合默认需要跳过
                    continue;
                if (goodsCount == 0)
                    obj = hTmp;
                goodsCount++;
            }
            // Reached when every item was skipped, for example when no goods has an attribute
            // group; the page then looks the same as for an empty list.
            if (obj == null)
            {
                SetFormDataNull();
                return;
            }
            // GoodsCount counts this goods and the qualifying goods after it, and the button text
            // below follows from it.
            obj["GoodsCount"] = goodsCount;
            obj["UsePptGroupList"] = GetUsePptGroupList(obj.GetValue<int>("GoodsID",0));
            Context["formData"] = obj;
            // With goodsCount 2 the button reads 下一个, and with 1 it reads 确定.
            if (goodsCount > 1)
            {
                Context["OkBtnText"] = "下一个";
            }
            else
            {
                Context["OkBtnText"] = "确定";
            }
            Context["name"] = GetName();
            IHashObject param = new HashObject();
            param["WhsID"] = pageParams["WhsID"];
            param["GoodsID"] = obj.GetValue<int>("GoodsID");
            // pageParams must contain WhsPtID, since ToString is called on it directly; the
            // comparison is on the string form, so an int -1 and a string "-1" both fall back to
            // the goods row's own WhsPtID.
            if (pageParams["WhsPtID"].ToString() != "-1")      //传过来的默认货位ID为-1时，说明货位属性没有值（属性组合、属性明细取货位属性时）
                param["WhsPptID"] = pageParams["WhsPtID"]; 
            else
                param["WhsPptID"] = obj.GetValue<int>("WhsPtID");
            // Only a WhsPtFlag of 1 together with a nonzero WhsPptID narrows the stock queries to
            // one location.
            param["WhsPtFlag"] = pageParams["whsPtFlag"];
            param["GridFlag"] = 0;
            // gridData2 is built with GridFlag 0, so its cells carry stock quantities.
            Context["gridData2"] = new ColumnExpandQueryPager(param, SessionManager.ConnectionString);

            // Reusing param works because the first pager has already copied its values into its
            // own queryParams.
            param["GridFlag"] = 1;
            Context["gridData1"] = new ColumnExpandQueryPager(param, SessionManager.ConnectionString);     
            Context["QtyDit"] = D9DitSettingsSession.GetDitSessionValue().QtyDit;
        }

        /// <summary>
        /// 查询什么属性是开启的(只有是开启的才能进行费控检查中查询)
        /// </summary>
        /// <param name="GoodsID"></param>
        /// <returns></returns>
        [WebMethodAttribute]
        public DataTable GetUsePptGroupList(int GoodsID)
        {
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // The UsePptGroup = 0 test sits in WHERE, so a goods with no matching group row
                // gives an empty table rather than a row of nulls.
                string strSql = string.Format(" select Ppt1ID,Ppt2ID,UsePptGroup from BD_Goods g left join BD_Goods_PptGroup gp on g.PptGroupID = gp.PptGroupID  where g.GoodsID=@GoodsID and  UsePptGroup =0");
                task.AddParameter("@GoodsID", GoodsID);
                return task.ExecuteSQL(strSql);
            }
        }
        /// <summary>
        /// On the empty-list path BillType is not yet in Context, while on the all-skipped path it
        /// already is; QtyDit is not set on either path.
        /// </summary>
        private void SetFormDataNull()
        {
            Context["OkBtnText"] = " 确定 ";
            Context["name"] = "";
            Context["formData"] = null;
            Context["gridData2"] = null;
            Context["gridData1"] = null;
        }

        /// <summary>
        /// 查询属性1属性2的名称给页面的属性栏名称
        /// </summary>
        /// <returns>属性名称称</returns>
        public string GetName()
        {
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // Returns the names of attribute 1 and attribute 2 joined by one backslash,
                // because the C# "\\" becomes a single backslash in the SQL text; the query always
                // yields exactly one row.
                string strQry = string.Format("select (select PptName from BD_Ppt_Name where PptID=1)+ '\\'+ (select PptName from BD_Ppt_Name where PptID=2) as name");
                return task.ExecuteFirstRowSQL(strQry)["name"].ToString(); ;
            }
        }

        /// <summary>
        /// 列扩充查询条件
        /// </summary>
        [Serializable]
        public class ColumnExpandQueryParams
        {
            [MinValue(0)]
            public int WhsID;
            public int GoodsID;
            public int WhsPptID;
            /// <summary >标志属性字段，0属性一，1属性2</summary> 
            public int GridFlag;

            /// <summary >1 货位属性启用</summary> 
            public int WhsPtFlag;
            public string connstring = "";
        }

        /// <summary>
        /// 列扩充查询类
        /// </summary>
        [Serializable]
        public class ColumnExpandQueryPager : PagerDataSource<ColumnExpandQueryParams>, IPagerDataColumnExpand
        {
            public ColumnExpandQueryPager(IHashObject param, string connstring)
            {
                // The values are copied at construction, so later changes to the caller's param do
                // not reach this pager.
                queryParams.WhsID = param.GetValue<int>("WhsID");
                queryParams.GoodsID = param.GetValue<int>("GoodsID");
                queryParams.WhsPptID = param.GetValue<int>("WhsPptID");
                queryParams.GridFlag = param.GetValue<int>("GridFlag");
                queryParams.WhsPtFlag = param.GetValue<int>("WhsPtFlag");
                queryParams.connstring = SessionManager.ConnectionString;   //与其它单据保持统一
            }

            public override int GetItemCount()
            {
                return 0;
            }

            public override object GetItemList(int first, int count)
            {
                //检查有无属性
                DataTable PptNumData = GetPptNum(queryParams.GoodsID);
                DataTable PptData = null;    //展开行的属性
                bool IsPpt2haveValue = false;   //判断属性2有没有值，有的话优先为属性2展开
                string PptID;
                // An aggregate without GROUP BY returns one row, so Rows[0] always exists. The
                // value "0" means attribute 1 is unused, so rows become attribute 2 values and the
                // cells are keyed by attribute 1. A NULL sum prints as "" and takes the else
                // branch.
                if (PptNumData.Rows[0]["Ppt1"].ToString() == "0")    //不存在属性1的情况，要给属性展开行
                {
                    PptData = GetPpt2Name(queryParams.GoodsID);
                    IsPpt2haveValue = true;
                }
                else
                {
                    PptData = GetPpt1Name(queryParams.GoodsID);    //先为属性1展开
                }
                // The result holds one entry per attribute value row, in the order the name query
                // returned them.
                object[] result = new object[PptData.Rows.Count];
                int index = 0;
                foreach (DataRow row in PptData.Rows)
                {
                    int rowId = first + index + 1;
                    rowId.ToString();
                    IDictionary<string, object> unit = new Dictionary<string, object>();
                    // Example: attribute 1 row Red with ID 3 starts as {Name: Red, Ppt1ID: 3}; the
                    // stock cells are added below.
                    unit["Name"] = row["Value"];
                    PptID = IsPpt2haveValue ? "Ppt2ID" : "Ppt1ID";
                    unit[PptID] = row[PptID];
                    DataTable StockData = new DataTable();

                    // The stock query always filters on the row's attribute ID and returns
                    // quantities per ID of the other attribute.
                    if (IsPpt2haveValue)
                    {
                        StockData = GetPpt1StockData(queryParams.GoodsID, queryParams.WhsID, queryParams.WhsPptID, IsPpt2haveValue?Convert.ToInt32(row["Ppt2ID"].ToString()):Convert.ToInt32(row["Ppt1ID"].ToString()), queryParams.WhsPtFlag);
                    }
                    else
                    {
                        StockData = GetStockData(queryParams.GoodsID, queryParams.WhsID, queryParams.WhsPptID, IsPpt2haveValue?Convert.ToInt32(row["Ppt2ID"].ToString()):Convert.ToInt32(row["Ppt1ID"].ToString()), queryParams.WhsPtFlag);
                    }
                    // Example: stock rows (Ppt2ID 5, Qty 10) and (6, 2) give Ppt_5 = 10 and Ppt_6
                    // = 2. If one ID appears in several stock rows, the last row wins.
                    foreach (DataRow Stockrow in StockData.Rows)
                    {
                        string FId = IsPpt2haveValue ? Stockrow["Ppt1ID"].ToString() : Stockrow["Ppt2ID"].ToString();                      
                        // gridData1 gets the same keys with empty strings, so both grids line up
                        // column for column.
                        if (queryParams.GridFlag == 0)
                        {
                            unit["Ppt_" + FId] = Stockrow["Qty"];
                        }
                        else
                        {
                            unit["Ppt_" + FId] = "";
                        }
                    }
                    result[index] = unit;
                    index++;
                }
                return result;
            }

            /// <summary>
            /// 扩充表格列
            /// </summary>
            /// <param name="info"></param>
            public void ExpandColumn(ColumnExpandInfo info)
            {
                // Columns are rebuilt from the database on each call and are not cached in
                // queryParams.
                DataTable PptNumData = GetPptNum(queryParams.GoodsID);
                info.Name = "Customer";
                //检查有无属性
                if (PptNumData.Rows[0]["Ppt1"].ToString() == "0" || PptNumData.Rows[0]["Ppt2"].ToString() == "0")
                {
                    info.Captions.Add("数量");
                    info.DataFields.Add("Ppt_0");
                    info.ReportFields.Add("数量");
                      return;
                }
                else
                {
                    // Columns follow GetPpt2Name's ORDER BY, so the left-to-right order matches
                    // ascending Ppt2ID.
                    foreach (DataRow row in GetPpt2Name(queryParams.GoodsID).Rows)
                    {
                        info.Captions.Add(row["Value"].ToString());
                        // A NULL Ppt2ID from the left joins prints as "" and is mapped to "0", so
                        // the column binds to Ppt_0.
                        string tmpPptID = row["Ppt2ID"].ToString() == "" ? "0" : row["Ppt2ID"].ToString();
                        info.DataFields.Add("Ppt_" + tmpPptID);
                        // The report field uses the raw ID, so for a NULL ID it carries no number.
                        info.ReportFields.Add("客户" + row["Ppt2ID"].ToString() + "数量");
                    }
                }              
            }

            public DataTable GetPpt1Name(int goodsID)
            {
                // The left joins let a goods without a group still return one row with null Value
                // and ID; DISTINCT merges repeated value and ID pairs.
                string strSql = @"select distinct Value,b.Ppt1ID  from BD_Goods a 
                                left join BD_Goods_PptGroup b on a.PptGroupID = b.PptGroupID 
                                left join BD_Goods_Ppt1 c on b.Ppt1ID = c.Ppt1ID 
                                where GoodsID = @GoodsID " ;
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    task.AddParameter("@GoodsID", goodsID);
                    return task.ExecuteSQL(strSql);
                }
            }

            public DataTable GetPpt2Name(int goodsID)
            {
                // Sorting by Ppt2ID fixes the column order in ExpandColumn and the row order in
                // GetItemList.
                string strSql = @"select distinct Value,c.Ppt2ID from BD_Goods a 
                                left join BD_Goods_PptGroup b on a.PptGroupID = b.PptGroupID 
                                left join BD_Goods_Ppt2 c on b.Ppt2ID = c.Ppt2ID 
                                where GoodsID = @GoodsID ORDER BY c.Ppt2ID ";
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    task.AddParameter("@GoodsID", goodsID);
                    return task.ExecuteSQL(strSql);
                }
            }

            /// <summary>
            /// 查询商品属性有无启用
            /// </summary>
            /// <param name="goodsID"></param>
            /// <returns></returns>
            public DataTable GetPptNum(int goodsID)
            {
                // Callers read a sum of 0 as meaning the attribute is unused; the sums only test
                // for presence.
                string strSql = @"select sum(Ppt1ID) as Ppt1,sum(Ppt2ID) as Ppt2 from BD_Goods A 
                                left join  BD_Goods_PptGroup b on a.PptGroupID = b.PptGroupID 
                                where a.GoodsID =  @GoodsID ";
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    task.AddParameter("@GoodsID", goodsID);
                    return task.ExecuteSQL(strSql);
                }

            }

            /// <summary>
            /// 根据商品ID和仓库ID查询数量
            /// </summary>
            /// <param name="goodsID"></param>
            /// <param name="whsID"></param>
            /// <param name="whsPtID"></param>
            /// <returns></returns>
            /// 判断属性参数 WhsPtFlag
            public DataTable GetStockData(int goodsID, int whsID, int whsPtID, int Ppt1ID, int whsPtFlag)
            {
                // Used when attribute 1 forms the rows. With whsPtFlag 1 and a location chosen,
                // quantities come per detail row of that location. Otherwise strSql2 totals Qty
                // per Ppt2ID over all locations.
                string strSql = string.Format(@"select distinct c.Ppt2ID,e.Qty from BD_Goods a 
                                left join PD_GoodsStock b on a.GoodsID = b.GoodsID 
                                left join BD_Goods_PptGroup c on a.PptGroupID = c.PptGroupID 
                                left join BD_Goods_Ppt2 d on c.Ppt2ID = d.Ppt2ID 
                                left join PD_GoodsStock_Detail e on c.Ppt2ID = e.Ppt2ID and b.StockID = e.StockID 
                                where a.GoodsID = @GoodsID and b.WhsID= @WhsID And e.Ppt1ID = @Ppt1ID", goodsID, whsID);

                string strSql2 = string.Format(@"select e.Ppt2ID,sum(e.Qty) as Qty 
                                from PD_GoodsStock_Detail e inner join PD_GoodsStock b on e.StockID = b.StockID 
                                where e.GoodsID = @GoodsID and b.WhsID= @WhsID And e.Ppt1ID = @Ppt1ID 
                                group by e.Ppt2ID", goodsID, whsID);
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    // The parameters are bound once and serve whichever query runs, since both
                    // queries use @GoodsID, @WhsID and @Ppt1ID.
                    task.AddParameter("@GoodsID", goodsID);
                    task.AddParameter("@WhsID", whsID);
                    task.AddParameter("@Ppt1ID", Ppt1ID);
                    // In the location branch, DISTINCT on (Ppt2ID, Qty) can leave several rows for
                    // one Ppt2ID when the quantities differ.
                    if (whsPtFlag == 1 && whsPtID != 0)
                    {
                        strSql = string.Format("{0} and e.WhsPtID = @WhsPtID", strSql);
                        task.AddParameter("@WhsPtID", whsPtID);

                    }
                    if (whsPtFlag == 1 && whsPtID != 0)
                    {
                        return task.ExecuteSQL(strSql);
                    }
                    return task.ExecuteSQL(strSql2);

                }
            }

            /// <summary>
            /// 根据商品ID和仓库ID查询数量
            /// </summary>
            /// <param name="goodsID"></param>
            /// <param name="whsID"></param>
            /// <param name="whsPtID"></param>
            /// <returns></returns>
            public DataTable GetPpt1StockData(int goodsID, int whsID, int whsPtID, int Ppt2ID, int whsPtFlag)
            {
                // Used when attribute 2 forms the rows. Like GetStockData, it filters by
                // location only when whsPtFlag is 1 and whsPtID is nonzero, and otherwise
                // uses strSql2.
                string strSql = string.Format(@"select distinct c.Ppt1ID,e.Qty from BD_Goods a 
                                left join PD_GoodsStock b on a.GoodsID = b.GoodsID 
                                left join BD_Goods_PptGroup c on a.PptGroupID = c.PptGroupID 
                                left join BD_Goods_Ppt1 d on c.Ppt1ID = d.Ppt1ID 
                                left join PD_GoodsStock_Detail e on c.Ppt1ID = e.Ppt1ID and b.StockID = e.StockID 
                                where a.GoodsID = @GoodsID and b.WhsID= @WhsID And e.Ppt2ID =  @Ppt2ID");

                string strSql2 = string.Format(@"select e.Ppt1ID,sum(e.Qty) as Qty 
                                from PD_GoodsStock_Detail e inner join PD_GoodsStock b on e.StockID = b.StockID 
                                where e.GoodsID = @GoodsID and b.WhsID= @WhsID And e.Ppt2ID = @Ppt2ID 
                                group by e.Ppt1ID");
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    // The same binding serves both queries here, with @Ppt2ID as the fixed
                    // attribute and Ppt1ID as the returned key.
                    task.AddParameter("@GoodsID", goodsID);
                    task.AddParameter("@WhsID", whsID);
                    task.AddParameter("@Ppt2ID", Ppt2ID);
                    if (whsPtFlag == 1 && whsPtID != 0)
                    {
                        strSql = string.Format("{0} and e.WhsPtID = @WhsPtID", strSql);
                        task.AddParameter("@WhsPtID", whsPtID);

                    }
                    if (whsPtFlag == 1 && whsPtID != 0)
                    {
                        return task.ExecuteSQL(strSql);
                    }
                    return task.ExecuteSQL(strSql2);

                }
            }
        }
    }
}
