/*
 * Starts a cost recalculation in the background. CostReCalCulDeal needs a BillStartDate, then
 * queues a task that calls UP_SS_CostReCalcul with GetType 0 to fetch rows of WhsId and GoodsId.
 * It then calls the procedure once per row with GetType 1 and marks only the last call with IsEnd
 * 1. The method returns true as soon as the task is queued, so the caller learns nothing of how
 * the work ends.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using System;
using System.Data;
using System.Threading.Tasks;

namespace D9.SysSet
{
    [NeedLogin]
    public class CostRecalculation : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public bool CostReCalCulDeal(IHashObject obj)
        {
            //如果这个参数错误，直接退出
            if (obj != null && obj.ContainsKey("BillStartDate"))
            {
                obj.GetValue<DateTime>("BillStartDate");
            }
            else
            {
                return false;
            }
            // The connection string is read once during the request and captured by the lambda,
            // which runs later on another thread.
            string sqlCnStr = SessionManager.ConnectionString;
            Task.Factory.StartNew(() =>
            {
                //第一步，查询当前期间商品数量不为0数据
                DataTable dt = new DataTable();
                using (DbHelper dbh = new DbHelper(sqlCnStr))
                {
                    // BillEndDate is taken from the clock at each call, so each procedure call in
                    // a run gets its own end time.
                    dbh.AddParameter("@BillStartDate", obj.GetValue<DateTime>("BillStartDate"));           //开始日期
                    dbh.AddParameter("@BillEndDate", System.DateTime.Now);                                  //结束日期
                    dbh.AddParameter("@GoodsArr", obj.GetValue<string>("GoodsID", ""));                    //商品数组
                    dbh.AddParameter("@GoodsID", 0);                                        //商品ID
                    dbh.AddParameter("@WhsID", 0);                                          //仓库ID
                    dbh.AddParameter("@IsEnd", 0);                                          //是否最后执行标志
                    dbh.AddParameter("@GetType", 0);                                        //据标志执行
                    dt = dbh.ExecuteProcedure("UP_SS_CostReCalcul");
                }
                if (dt.Rows.Count > 0)
                {
                    int endid = 0;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // IsEnd is 1 only on the last row: with three rows, the calls pass 0, 0
                        // and 1.
                        if (i == dt.Rows.Count - 1)
                        {
                            endid = 1;
                        }
                        // Each row gets a new DbHelper, which is disposed before the next row is
                        // processed.
                        using (DbHelper dbh = new DbHelper(sqlCnStr))
                        {
                            dbh.AddParameter("@BillStartDate", obj.GetValue<DateTime>("BillStartDate"));    //开始日期
                            dbh.AddParameter("@BillEndDate", System.DateTime.Now);                          //结束日期
                            // GoodsArr is empty here, because the single goods and warehouse now
                            // come from the row.
                            dbh.AddParameter("@GoodsArr", "");                                     //商品数组
                            dbh.AddParameter("@WhsId", dt.Rows[i]["WhsId"].ToString());                     //仓库Id
                            dbh.AddParameter("@GoodsId", dt.Rows[i]["GoodsId"].ToString());                 //商品Id
                            dbh.AddParameter("@IsEnd", endid);                                              //是否最后执行标志
                            dbh.AddParameter("@GetType", 1);                                                //根据标志执行
                            dbh.ExecuteProcedure("UP_SS_CostReCalcul");
                        }
                    }
                }
            });
            // Reached right after queueing; true means only that BillStartDate was present.
            return true;
        }

    }
}
