/*
 * Posts price-adjustment bills through the generic BillPost pipeline, registered under the plug-in
 * key "AdjustPriceBill". The class supplies the header, detail and serial saves through one DAL
 * instance, and adds checks on the warehouse and on each goods line. GetAbnormalStock is a
 * separate read that opens its own Task connection.
 */
using System.Data;
using Galbenia.Task;
using D9.DAL.Bill.Stock;
using D9.Model.Bill;

namespace D9.BLL.Bill.Stock {
    /// <summary>
    /// 调价单的保存过账（过账管理按单据类型名 AdjustPriceBill 取得）和仓库的异常库存（异常调价单的商品行）
    /// </summary>
    [StructureMap.Pluggable("AdjustPriceBill")]
    public class AdjustPriceBillBLL : BillPost<AdjustPriceBillModel, AdjustPriceBillDetail> {
        private AdjustPriceBillDAL dal = new AdjustPriceBillDAL();

        protected override void SetDbHelper()
        {
            // The save overrides below use dal, so they depend on dal.Db being set here.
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

        protected override string AutoCreateComment()
        {
            // Reads Details[0], so it assumes at least one detail row; for example, goods X and
            // ElyName Y give 调价【X】等：Y.
            return string.Format("调价【{0}】等：{1}", bill.Details[0].GoodsName, bill.ElyName);
        }

        protected override bool CheckBillIndex()
        {
            if (!base.CheckBillIndex())
                return false;
            // Runs only after the base header check passes; its result is ignored, so the method
            // returns true whenever the base check does.
            CheckKtype(bill.WhsID, 1);
            return true;
        }

        protected override bool CheckDetails()
        {
            if (!base.CheckDetails())
                return false;
            // Each line has its goods, warehouse position and Ppt1/Ppt2 pair checked; the return
            // values are ignored.
            foreach (AdjustPriceBillDetail item in bill.Details)
            {
                CheckPtype(item.GoodsID, item.GoodsName);
                CheckWhsPt(item.WhsPtID, item.WhsID, item.WhsPtName, 0);
                CheckPPt(item.Ppt1ID, item.Ppt2ID, item.GoodsID, item.GoodsName);
            }
            return true;
        }

        /// <summary>
        /// 仓库 whsID 的异常库存
        /// </summary>
        public DataTable GetAbnormalStock(int whsID)
        {
            using (Task task = new Task(ConnectionString))
            {
                // Uses a fresh DAL bound to the local task, so the field dal and its Db are left
                // untouched.
                AdjustPriceBillDAL stockDal = new AdjustPriceBillDAL();
                stockDal.Db = task;
                return stockDal.GetAbnormalStock(whsID);
            }
        }
    }
}
