/*
 * Saves stock-count bills through the BillPost sequence but skips posting, so saving a count
 * changes no stock. FreshStock is separate from that sequence: it reads book quantities for a list
 * of goods rows. It opens its own connection from the session connection string rather than using
 * the posting helper.
 */
using System.Collections;
using System.Collections.Generic;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.Bill.Stock;
using D9.Interface.Model;
using D9.Model.Bill.Stock;

namespace D9.BLL.Bill.Stock
{
    /// <summary>
    /// 商品盘点单的保存（过账管理按单据类型名 StockCheckBill 取得）和盘点商品的账面库存。
    /// 保存不改变库存：盘点差异在盘点单列表（Report/Stock/StockCheck 的盘点处理）生成报损、报溢单，
    /// 盘点单记为已处理。
    /// </summary>
    [StructureMap.Pluggable("StockCheckBill")]
    public class StockCheckBillBLL : BillPost<StockCheckBillModel, StockCheckBillDetail>
    {
        private StockCheckBillDAL dal = new StockCheckBillDAL();

        protected override void SetDbHelper()
        {
            dal.Db = Db;
        }

        protected override void BillIndexSave()
        {
            dal.BillIndexSave(bill);
        }

        protected override void BillDetailSave()
        {
            dal.BillDetailSave(bill);
        }

        protected override void BillSerialSave()
        {
            dal.SerialSave(bill);
        }

        /// <summary>
        /// 盘点单没有过账：它的差异由盘点处理生成的报损、报溢单过账
        /// </summary>
        public override bool Posting()
        {
            // Reports success without writing any stock.
            return true;
        }

        /// <summary>
        /// 刷新库存：盘点商品行（GoodsID、WhsID、WhsPtID、Ppt1ID、Ppt2ID，选了批次时 IsSelectBatch 和 BatchNumber）
        /// 的账面库存数量，放在各行的 StockQty；结果的 Data 是这些行
        /// </summary>
        public IResultData FreshStock(IList goodsInfo)
        {
            IResultData result = new D9.Interface.Model.ResultData();
            IHashObjectList rows = new HashObjectList();
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // This second DAL is bound to the local task; the field dal belongs to the posting
                // helper and is not used here.
                StockCheckBillDAL stockDal = new StockCheckBillDAL(task);
                // A null list gives an empty result instead of an exception.
                foreach (object item in goodsInfo ?? new ArrayList())
                {
                    IHashObject row = new HashObject();
                    // An item that is not a string-keyed dictionary still adds a row. That row
                    // holds only StockQty, looked up with every key at its default.
                    IDictionary<string, object> values = item as IDictionary<string, object>;
                    if (values != null)
                    {
                        foreach (KeyValuePair<string, object> pair in values)
                        {
                            // Every key is copied, so any extra columns the caller sent come back
                            // unchanged next to StockQty.
                            row[pair.Key] = pair.Value;
                        }
                    }
                    // Missing keys fall back to defaults. For example, a row without WhsPtID or
                    // batch fields is queried with WhsPtID 0, IsSelectBatch false and an empty
                    // BatchNumber.
                    row["StockQty"] = stockDal.GetStockQty(row.GetValue<int>("GoodsID", 0), row.GetValue<int>("WhsID", 0),
                        row.GetValue<int>("WhsPtID", 0), row.GetValue<int>("Ppt1ID", 0), row.GetValue<int>("Ppt2ID", 0),
                        row.GetValue<bool>("IsSelectBatch", false), row.GetValue<string>("BatchNumber", string.Empty));
                    rows.Add(row);
                }
            }
            result.Data = rows;
            // IsSuccess is set whenever the loop finishes; a database error leaves the using block
            // as an exception instead.
            result.IsSuccess = true;
            return result;
        }
    }
}
