/*
 * Builds a page showing one goods item's two attribute dimensions as a grid. IniForm adds the
 * goods' attribute-group rows with UsePptGroup 0 to the page parameters, sets a caption made from
 * the two attribute names, and attaches a ColumnExpandQueryPager. At query time the pager picks
 * the row dimension: if the summed Ppt1ID of the goods' group reads "0", rows come from Ppt2
 * values, otherwise from Ppt1 values. ExpandColumn builds the matching columns, and each query
 * opens its own Task on the session connection string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web;
using D9.Interface.BLL;
using Galbenia.Task;
using D9.BLL;
using D9.Common;
using System.Data;
using Galbenia.Web.Script;

namespace D9.Base.TCSelector
{
     [NeedLogin]
    public class TCAttributeGroup : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            IniForm();
        }
        private void IniForm()
        {
            // formData is the same object as pageParams, so adding UsePptGroupList below also
            // changes pageParams.
            IHashObject formData = pageParams;

            formData["UsePptGroupList"] = GetUsePptGroupList(Convert.ToInt32(pageParams["GoodsID"]));
            Context["formData"] = formData;
            Context["name"] = GetName();
            IHashObject param = new HashObject();
            param["GoodsID"] = pageParams["GoodsID"];
            // The pager receives only GoodsID from the page parameters.
            Context["gridData"] = new ColumnExpandQueryPager(param,SessionManager.ConnectionString);
           
        }
        /// <summary>
        /// Also called from IniForm. The filter on UsePptGroup drops goods with no matching group
        /// row, because a NULL joined value never equals 0.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public DataTable GetUsePptGroupList(int GoodsID)
        { using (Task task = new Task(SessionManager.ConnectionString))
            {
               // The GoodsID value goes in as a parameter rather than being joined into the SQL
               // text.
               String sql=  String.Format(" select Ppt1ID,Ppt2ID,UsePptGroup from BD_Goods g left join BD_Goods_PptGroup gp on g.PptGroupID = gp.PptGroupID "+ 
                                                         " where g.GoodsID=@GoodsID and  UsePptGroup =0");
                   task.AddParameter("@GoodsID", GoodsID);
                   return task.ExecuteSQL(sql);
             }

        }
        /// <summary>
        /// Joins the PptName of PptID 1 and PptID 2 with a backslash; for example, names A and B
        /// give "A\B".
        /// </summary>
        public string GetName()
        {
            using (Task task = new Task(SessionManager.ConnectionString))
               {
                   
                   string sql = String.Format("select (select PptName from BD_Ppt_Name where PptID=1)+ '\\'"+ 
                                             "+ (select PptName from BD_Ppt_Name where PptID=2) as name");

                   IHashObject r = task.SelectFirstRow(sql);
                   return r["name"].ToString();
               }
        }
        /// <summary>
        /// Query state kept by the pager: the goods id, validated to be at least 0, and a
        /// connection string.
        /// </summary>
        [Serializable]
        public class ColumnExpandQueryParams
        { [Galbenia.Web.Validation.Validators.MinValue(0)]
          public int GoodsID;
          public string connstring = "";
        }
        [Serializable]
        public class ColumnExpandQueryPager : PagerDataSource<ColumnExpandQueryParams>, IPagerDataColumnExpand
        {
            public ColumnExpandQueryPager(IHashObject param,string connstring)
            {
                queryParams.GoodsID = param.GetValue<int>("GoodsID");
                queryParams.connstring = SessionManager.ConnectionString;
               
            }
            /// <summary>
            /// Always reports 0 items, so no total comes from this pager.
            /// </summary>
            public override int GetItemCount()
            {
                return 0;
            }
            public override object GetItemList(int first, int count)
            {
                // The sum query has no GROUP BY, so it always returns one row. When no group
                // matches, the sums are NULL and read as "", which falls into the Ppt1 branch.
                DataTable Pptnums = GetPptNum(queryParams.GoodsID);
                DataTable Pptnames = null;
                bool listsPpt2 = false;
                // A Ppt1 sum of "0" means every joined Ppt1ID is 0, so the rows are built from the
                // Ppt2 values instead.
                if (Pptnums.Rows[0]["Ppt1"].ToString() == "0")
                {
                     Pptnames = GetPpt2Name(queryParams.GoodsID);
                     listsPpt2 = true;
                }
                else
                {
                    Pptnames = GetPpt1Name(queryParams.GoodsID);
                }
                object[] RowData = new object[Pptnames.Rows.Count];
                int i = 0;
                foreach (DataRow dr in Pptnames.Rows)
                {
                    Dictionary<string, object> item = new Dictionary<string, object>();
                    item["Name"] = dr["Value"];
                    // Each row keeps the id of its own dimension under Ppt1ID or Ppt2ID.
                    string pptname = listsPpt2 ?  "Ppt2ID" : "Ppt1ID";
                    item[pptname] = dr[pptname];
                    DataTable stockData = null ;
                    // When rows are Ppt2 values, the cell keys come from Ppt1 ids, and the other
                    // way round.
                    if (listsPpt2)
                    {
                        stockData = GetPpt1StockData(queryParams.GoodsID, listsPpt2 ? Convert.ToInt32(dr["Ppt2ID"].ToString()) : Convert.ToInt32(dr["Ppt1ID"].ToString()));
                    }
                    else
                    {
                        stockData = GetStockData(queryParams.GoodsID, listsPpt2 ? Convert.ToInt32 (dr["Ppt2ID"].ToString()) : (dr["Ppt1ID"].ToString() == "" ? 0 : Convert.ToInt32(dr["Ppt1ID"].ToString())));
                    }
                    // Adds one empty cell per distinct id of the other dimension; for example, ids
                    // 3 and 5 give keys Ppt_3 and Ppt_5.
                    foreach (DataRow dr2 in stockData.Rows)
                    {
                        string qty = listsPpt2 ? dr2["Ppt1ID"].ToString() :  dr2["Ppt2ID"].ToString();
                        item["Ppt_" + qty] = "";
                    }
                    RowData[i] = item;
                    i++;
                }
                return RowData;
            }
            /// <summary>
            /// Builds the grid columns. If either sum reads "0", there is a single 选项 column bound
            /// to Ppt_0. Otherwise each Ppt2 value gets a column bound to Ppt_ plus its id.
            /// </summary>
            public void ExpandColumn(ColumnExpandInfo info)
            {
                DataTable Pptnums = GetPptNum(queryParams.GoodsID);
                info.Name = "Customer";

                if (Pptnums.Rows[0]["Ppt1"].ToString() == "0" || Pptnums.Rows[0]["Ppt2"].ToString() == "0")
                {
                    info.Captions.Add("选项");
                    info.DataFields.Add("Ppt_0");
                    info.ReportFields.Add("选项");
                }
                else
                {
                    DataTable table = GetPpt2Name(queryParams.GoodsID);
                    foreach (DataRow dr in table.Rows)
                    {
                        info.Captions.Add(dr["Value"].ToString());

                        // A blank Ppt2ID is bound as Ppt_0.
                        string fldName = dr["Ppt2ID"].ToString() == "" ? "0" :  dr["Ppt2ID"].ToString();
                        info.DataFields.Add("Ppt_" + fldName);

                        info.ReportFields.Add("客户" + dr["Ppt2ID"].ToString() + "数量");

                    }
                }
            }
            /// <summary>
            /// Lists the distinct Ppt1 values and ids reachable through the goods' attribute group.
            /// </summary>
            public DataTable GetPpt1Name(int goodsID)
            {
                string sql = "select distinct Value,b.Ppt1ID  from BD_Goods a left join BD_Goods_PptGroup b on a.PptGroupID = b.PptGroupID " +
                             "left join BD_Goods_Ppt1 c on b.Ppt1ID = c.Ppt1ID  where GoodsID = @GoodsID ";
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    task.AddParameter("@GoodsID", goodsID);
                    return task.ExecuteSQL(sql);
                }
            }
            /// <summary>
            /// Lists the distinct Ppt2 values and ids reachable through the goods' attribute group.
            /// </summary>
            public DataTable GetPpt2Name(int goodsID)
            {
                string sql = "select distinct Value,c.Ppt2ID  from BD_Goods a left join BD_Goods_PptGroup b on a.PptGroupID = b.PptGroupID " +
                             "left join BD_Goods_Ppt2 c on b.Ppt2ID = c.Ppt2ID  where GoodsID  = @GoodsID ";
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    task.AddParameter("@GoodsID", goodsID);
                    return task.ExecuteSQL(sql);
                }
            }
            public DataTable GetPptNum(int goodsID)
            {
                // Returns a single row with the sums of the group's Ppt1ID and Ppt2ID, read as
                // text by the callers.
                string sql = "select sum(Ppt1ID) as Ppt1,sum(Ppt2ID) as Ppt2 from BD_Goods A left join " + 
                                              " BD_Goods_PptGroup b on a.PptGroupID = b.PptGroupID where a.GoodsID =  @GoodsID ";

                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    task.AddParameter("@GoodsID", goodsID);
                    return task.ExecuteSQL(sql);
                }

            }
            /// <summary>
            /// Returns the distinct Ppt2ID values of the goods' attribute group; the SQL filters
            /// only on GoodsID.
            /// </summary>
            public DataTable GetStockData(int goodsID,int Ppt1ID)
            {
                
                string sql = String.Format("select distinct c.Ppt2ID\r\n" +
                        "                        from BD_Goods a left join PD_GoodsStock b on a.GoodsID = b.GoodsID \r\n" +
                        "                        left join BD_Goods_PptGroup c on a.PptGroupID = c.PptGroupID \r\n" +
                        "                        left join BD_Goods_Ppt2 d on c.Ppt2ID = d.Ppt2ID \r\n" +
                        "                         where a.GoodsID = @GoodsID");

                   
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    task.AddParameter("@GoodsID", goodsID);
                    return task.ExecuteSQL(sql);
                }
            }

            /// <summary>
            /// Returns the distinct Ppt1ID values of the goods' attribute group; the SQL filters
            /// only on GoodsID.
            /// </summary>
            public DataTable GetPpt1StockData(int goodsID,int Ppt2ID)
            {   
                string sql = String.Format(" select distinct c.Ppt1ID from BD_Goods a \r\n"+
                         "                         left join PD_GoodsStock b on a.GoodsID = b.GoodsID \r\n"+
                         "                         left join BD_Goods_PptGroup c on a.PptGroupID = c.PptGroupID \r\n"+
                         "                         left join BD_Goods_Ppt1 d on c.Ppt1ID = d.Ppt1ID \r\n"+
                         "                           where a.GoodsID = @GoodsID");

                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    task.AddParameter("@GoodsID", goodsID);
                    return task.ExecuteSQL(sql);
                }
            }
        }
    }
}
