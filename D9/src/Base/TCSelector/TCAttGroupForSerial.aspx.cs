/*
 * Shows property-quantity grids for the first goods item in goodsData that has a property group.
 * IniForm counts such items, loads that item's group settings and builds two
 * ColumnExpandQueryPager sources: GridFlag 0 fills stock quantities, GridFlag 1 leaves the cells
 * empty. In each pager, ExpandColumn adds one column per Ppt2 value, or a single quantity column
 * when a property is unused. GetItemList builds one row per property value, with cells keyed
 * "Ppt_" plus the other property's ID, so the columns and the cells match by that name. Each SQL
 * helper opens its own Task on the session connection string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using System.Data;
using Galbenia.Web.Validation.Validators;
using D9.BLL;
using D9.Common;
using Galbenia.Task;
using Galbenia.Web.Ajax;

namespace D9.Base.TCSelector
{
    [NeedLogin]
    public class TCAttGroupForSerial : Page
    {

        public override void Initialize()
        {
            base.Initialize();

            IniForm();
        }

        private void IniForm()
        {
            IHashObject formData = null;
            // goodsData must be a non-null IList; the cast and the Count read depend on that.
            IList data = (IList)pageParams["goodsData"];
            if (data.Count == 0)
            {
                SetFormDataNull();
                return;
            }
            int goodsCount = 0;
            // Only items with a nonzero PptGroupID count, and formData is the first one; e.g.
            // groups 0, 5, 7 give goodsCount 2 and the group-5 item.
            foreach (IHashObject d in data)
            {
                if (d.GetValue<int>("PptGroupID") != 0)
                {
                    if (goodsCount == 0)
                    {
                        formData = d;
                    }
                    goodsCount++;
                }
            }
            if (formData == null)
            {
                SetFormDataNull();
                return;
            }
            // formData is the element taken from goodsData itself, so GoodsCount and
            // UsePptGroupList are written onto that list item.
            formData["GoodsCount"] = goodsCount;
            formData["UsePptGroupList"] = GetUsePptGroupList(formData.GetValue<int>("GoodsID", 0));
            Context["formData"] = formData;
            // With more than one grouped item the button gets the caption for moving on to the
            // next item.
            if (goodsCount > 1)
            {
                Context["OkBtnText"] = "下一个";
            }
            else
            {
                Context["OkBtnText"] = "确定";
            }
            Context["name"] = GetName();
            //获取列显示条件
            IHashObject queryData = new HashObject();
            queryData["WhsID"] = pageParams["WhsID"];
            queryData["GoodsID"] = formData.GetValue<int>("GoodsID");
            //需求更新：若主界面选了货位，则按主界面的选择显示
            if (pageParams["WhsPtID"].ToString() != "-1")
            {
                queryData["WhsPptID"] = pageParams["WhsPtID"];
            }
            else
            {
                queryData["WhsPptID"] = formData.GetValue<int>("WhsPtID");
            }
            queryData["WhsPtFlag"] = pageParams["whsPtFlag"];
            queryData["GridFlag"] = 0;
            // Each pager copies the values out of queryData when it is built, so setting GridFlag
            // to 1 afterwards leaves this pager at 0.
            Context["gridData2"] = new ColumnExpandQueryPager(queryData, SessionManager.ConnectionString);
            queryData["GridFlag"] = 1;
            Context["gridData1"] = new ColumnExpandQueryPager(queryData, SessionManager.ConnectionString);
            Context["QtyDit"] = D9DitSettingsSession.GetDitSessionValue().QtyDit;
        }
        [WebMethod]
        public DataTable GetUsePptGroupList(int GoodsID)
        {
            // Rows are returned only where UsePptGroup is 0; the WHERE on that joined column also
            // drops goods with no matching group row.
            using (Task tk = new Task(SessionManager.ConnectionString))
            {
                string strSql = string.Format(" select Ppt1ID,Ppt2ID,UsePptGroup from BD_Goods g left join BD_Goods_PptGroup gp on g.PptGroupID = gp.PptGroupID  where g.GoodsID=@GoodsID and  UsePptGroup =0");
                tk.AddParameter("@GoodsID", GoodsID);
                return tk.ExecuteSQL(strSql);
            }
        }
        #region 私有方法
        //新建默认空数据。
        private void SetFormDataNull()
        {
            // Every value the view reads is cleared, so it renders with no form data and no grids.
            Context["OkBtnText"] = " 确定 ";
            Context["name"] = "";
            Context["formData"] = null;
            Context["gridData2"] = null;
            Context["gridData1"] = null;
        }
        public string GetName()
        {
            using (Task tk = new Task(SessionManager.ConnectionString))
            {
                string strSql = string.Format("select (select PptName from BD_Ppt_Name where PptID=1)+ '\\'+ (select PptName from BD_Ppt_Name where PptID=2) as name");
                return tk.ExecuteFirstRowSQL(strSql)["name"].ToString();
            }
        }
        #endregion

        [Serializable]
        public class ColumnExpandQueryParams
        {
            [MinValue(0)]
            public int WhsID;
            public int GoodsID;
            public int WhsPptID;
            public int GridFlag;
            public int WhsPtFlag;
            public string connstring = "";
        }

        [Serializable]
        public class ColumnExpandQueryPager : PagerDataSource<ColumnExpandQueryParams>, IPagerDataColumnExpand
        {

            public ColumnExpandQueryPager(IHashObject param, string connstring)
            {
                queryParams.WhsID = param.GetValue<int>("WhsID");
                queryParams.GoodsID = param.GetValue<int>("GoodsID");
                queryParams.WhsPptID = param.GetValue<int>("WhsPptID");
                queryParams.GridFlag = param.GetValue<int>("GridFlag");
                queryParams.WhsPtFlag = param.GetValue<int>("WhsPtFlag");
                queryParams.connstring = SessionManager.ConnectionString;
            }

            public override int GetItemCount()
            {
                return 0;
            }

            public override object GetItemList(int first, int count)
            {
                DataTable pptNum = GetPptNum(queryParams.GoodsID);
                DataTable ptTable = null;
                bool listsPpt2 = false;
                // A Ppt1 sum of "0" means Ppt1 is unused, so rows list Ppt2 values and their cells
                // are keyed by Ppt1ID; otherwise rows list Ppt1 values and cells are keyed by
                // Ppt2ID. A NULL sum becomes an empty string and takes the Ppt1 branch.
                if (pptNum.Rows[0]["Ppt1"].ToString() == "0")
                {
                    ptTable = GetPpt2Name(queryParams.GoodsID);
                    listsPpt2 = true;
                }
                else
                {
                    ptTable = GetPpt1Name(queryParams.GoodsID);
                }

                object[] datas = new object[ptTable.Rows.Count];
                int j = 0;

                foreach (DataRow pptRow in ptTable.Rows)
                {
                    Dictionary<string, object> dic = new Dictionary<string, object>();

                    dic["Name"] = pptRow["Value"];
                    string ptID = listsPpt2 ? "Ppt2ID" : "Ppt1ID";
                    dic[ptID] = pptRow[ptID];
                    DataTable stock = null;
                    // Listing Ppt2 values, stock is summed per Ppt1 for that Ppt2ID; listing Ppt1
                    // values, it is summed per Ppt2 for that Ppt1ID.
                    if (listsPpt2)
                        stock = GetPpt1StockData(queryParams.GoodsID, queryParams.WhsID, queryParams.WhsPptID, listsPpt2 ? Convert.ToInt32(pptRow["Ppt2ID"].ToString()) : Convert.ToInt32(pptRow["Ppt1ID"].ToString()), queryParams.WhsPtFlag);
                    else
                        stock = GetStockData(queryParams.GoodsID, queryParams.WhsID, queryParams.WhsPptID, listsPpt2 ? Convert.ToInt32(pptRow["Ppt2ID"].ToString()) : Convert.ToInt32(pptRow["Ppt1ID"].ToString()), queryParams.WhsPtFlag);

                    foreach (DataRow stockRow in stock.Rows)
                    {
                        // The cell key is "Ppt_" plus the other property's ID, e.g. Ppt2ID 4 gives
                        // Ppt_4, the same data field name ExpandColumn builds.
                        string str = listsPpt2 ? stockRow["Ppt1ID"].ToString() : stockRow["Ppt2ID"].ToString();

                        // GridFlag 0 fills the summed stock quantity; any other value writes empty
                        // strings under the same keys.
                        if (queryParams.GridFlag == 0)
                        {
                            dic["Ppt_" + str] = stockRow["Qty"];
                        }
                        else
                        {
                            dic["Ppt_" + str] = "";
                        }
                    }

                    datas[j] = dic;
                    j++;
                }

                return datas;

            }

            public void ExpandColumn(ColumnExpandInfo info)
            {
                DataTable pptNum = GetPptNum(queryParams.GoodsID);
                info.Name = "Customer";
                //如果属性一或属性二没启用，只加“数量”列
                if (pptNum.Rows[0]["Ppt1"].ToString() == "0" || pptNum.Rows[0]["Ppt2"].ToString() == "0")
                {
                    info.Captions.Add("数量");
                    // Ppt_0 matches the cells whose grouping ID is 0.
                    info.DataFields.Add("Ppt_0");
                    info.ReportFields.Add("数量");
                    return;
                }

                foreach (DataRow pptRow in GetPpt2Name(queryParams.GoodsID).Rows)
                {
                    info.Captions.Add(pptRow["Value"].ToString());
                    // An empty Ppt2ID, from a NULL in the left join, maps to the field Ppt_0,
                    // while the report field name uses the raw value.
                    var ppt2ID = pptRow["Ppt2ID"].ToString() == "" ? "0" : pptRow["Ppt2ID"].ToString();

                    info.DataFields.Add("Ppt_" + ppt2ID);
                    info.ReportFields.Add("客户" + pptRow["Ppt2ID"].ToString() + "数量");
                }
            }
            public DataTable GetPpt1Name(int goodsID)
            {
                string strSql = @"select distinct Value,b.Ppt1ID  from BD_Goods a left join BD_Goods_PptGroup b on a.PptGroupID = b.PptGroupID left join BD_Goods_Ppt1 c on b.Ppt1ID = c.Ppt1ID  where GoodsID = @GoodsID ";
                using (Task task = new Task(D9.BLL.SessionManager.ConnectionString))
                {
                    task.AddParameter("@GoodsID", goodsID);
                    return task.ExecuteSQL(strSql);
                }
            }
            public DataTable GetPpt2Name(int goodsID)
            {
                string strSql = @"select distinct Value,c.Ppt2ID  from BD_Goods a left join BD_Goods_PptGroup b on a.PptGroupID = b.PptGroupID left join BD_Goods_Ppt2 c on b.Ppt2ID = c.Ppt2ID  where GoodsID  = @GoodsID ";
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    task.AddParameter("@GoodsID", goodsID);
                    return task.ExecuteSQL(strSql);
                }
            }
            public DataTable GetPptNum(int goodsID)
            {
                // The sums run over the left-joined group row, so goods with no matching group
                // give NULL for both.
                string strSql = @"select sum(Ppt1ID) as Ppt1,sum(Ppt2ID) as Ppt2 from BD_Goods A left join  BD_Goods_PptGroup b on a.PptGroupID = b.PptGroupID where a.GoodsID =  @GoodsID ";
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    task.AddParameter("@GoodsID", goodsID);
                    return task.ExecuteSQL(strSql);
                }
            }
            //WhsPtFlag 货位选项卡0（规格库存列表界面）  1（序列号选择界面）
            public DataTable GetStockData(int goodsID, int whsID, int whsPtID, int Ppt1ID, int whsPtFlag)
            {
                string strSql = string.Format(@"select e.Ppt2ID,sum(e.Qty) as Qty from PD_GoodsStock_Detail e inner join PD_GoodsStock b on e.StockID = b.StockID " +
                                       " where e.GoodsID = @GoodsID and b.WhsID= @WhsID And e.Ppt1ID = @Ppt1ID");
                string strSql1 = string.Format(@"select e.Ppt2ID,sum(e.Qty) as Qty " +
                                       " from PD_GoodsStock_Detail e inner join PD_GoodsStock b on e.StockID = b.StockID where e.GoodsID = @GoodsID and b.WhsID= @WhsID And e.Ppt1ID = @Ppt1ID group by e.Ppt2ID");
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    task.AddParameter("@GoodsID", goodsID);
                    task.AddParameter("@WhsID", whsID);
                    task.AddParameter("@Ppt1ID", Ppt1ID);

                    // The location filter is added only when whsPtFlag is 1 and whsPtID is
                    // nonzero; for any other whsPtFlag the fixed strSql1 runs with no location
                    // filter.
                    if (whsPtFlag == 1 && whsPtID != 0)
                    {
                        strSql = strSql + " and e.WhsPtID = @WhsPtID";
                        task.AddParameter("@WhsPtID", whsPtID);
                    }
                    if (whsPtFlag == 1)
                    {
                        return task.ExecuteSQL(strSql + " group by e.Ppt2ID");
                    }
                    else
                    {
                        return task.ExecuteSQL(strSql1);
                    }
                }
            }

            /// <summary>
            /// Like GetStockData, the location filter is applied only when whsPtFlag is 1 and
            /// whsPtID is nonzero.
            /// </summary>
            public DataTable GetPpt1StockData(int goodsID, int whsID, int whsPtID, int Ppt2ID, int whsPtFlag)
            {
                string strSql = string.Format(@"select e.Ppt1ID,sum(e.Qty) as Qty from PD_GoodsStock_Detail e inner join PD_GoodsStock b on e.StockID = b.StockID " +
                                        " where e.GoodsID = @GoodsID and b.WhsID= @WhsID And e.Ppt2ID =  @Ppt2ID");
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    task.AddParameter("@GoodsID", goodsID);
                    task.AddParameter("@WhsID", whsID);
                    task.AddParameter("@Ppt2ID", Ppt2ID);
                    if (whsPtFlag == 1 && whsPtID != 0)
                    {
                        strSql = strSql + " and e.WhsPtID = @WhsPtID";
                        task.AddParameter("@WhsPtID", whsPtID);
                    }
                    // Grouping by Ppt1ID gives one row per Ppt1 value, with its summed quantity
                    // for the given Ppt2ID.
                    return task.ExecuteSQL(strSql + " group by e.Ppt1ID");
                }
            }
        }
    }
}
