/*
 * Saves an assembly bill whose two detail lists, outgoing Details and incoming DetailsTwo, share
 * one detail procedure and one serial procedure. Details are saved by the private SaveDetail
 * rather than the base helper. This lets each row carry its own DetailType and a row number within
 * its list, and get its DID back from the procedure's result. SerialSave must follow
 * BillDetailSave, because it passes those DIDs.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using D9.DAL.BaseInfo;
using D9.Model.Bill;
using D9.Model.Bill.Stock;

namespace D9.DAL.Bill.Stock
{
    /// <summary>
    /// 生产拆装单（AssemblyBill）的保存：表头，出库明细（Details，DetailType 2）和入库明细（DetailsTwo，DetailType 1），
    /// 两种明细行上的序列号
    /// </summary>
    public class DismantleBillDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(DismantleBillModel bill)
        {
            SaveBillIndex("UP_PD_SaveAssemblyBill", bill);
        }

        /// <summary>
        /// 保存出库明细和入库明细（逐行，取得 DID），各按自己的 DetailType 和行号
        /// </summary>
        public void BillDetailSave(DismantleBillModel bill)
        {
            for (int i = 0; i < bill.Details.Count; i++)
            {
                SaveDetail(bill, bill.Details[i], bill.Details[i].DetailType, i + 1);
            }
            // Row numbers restart for the second list. Two outgoing and three incoming rows are
            // numbered 1, 2 and then 1, 2, 3, and are told apart only by each row's DetailType.
            for (int i = 0; i < bill.DetailsTwo.Count; i++)
            {
                SaveDetail(bill, bill.DetailsTwo[i], bill.DetailsTwo[i].DetailType, i + 1);
            }
        }

        /// <summary>
        /// 保存两种明细行上的序列号（明细已取得 DID）
        /// </summary>
        public void SerialSave(DismantleBillModel bill)
        {
            foreach (DismantleOutDetail detail in bill.Details)
            {
                SaveSerials("UP_PD_SaveAssemblySerial", bill.BillType, bill.BillNo, detail.DID, detail.GoodsID, detail.WhsID, detail.Serials);
            }
            foreach (DismantleInDetail detail in bill.DetailsTwo)
            {
                SaveSerials("UP_PD_SaveAssemblySerial", bill.BillType, bill.BillNo, detail.DID, detail.GoodsID, detail.WhsID, detail.Serials);
            }
        }

        /// <summary>
        /// 保存一行明细：明细的字段和 BillNo、BillTypeID、RowNo、DetailType 作参数，过程返回明细的 DID。
        /// DetailType 取明细行自己的（出库 2、入库 1），不取基类同名的属性
        /// </summary>
        private void SaveDetail(DismantleBillModel bill, GoodsBillDetail detail, int detailType, int rowNo)
        {
            // The bill's BillNo and BillType and the given RowNo and DetailType overwrite any
            // values of the same name that ToParams took from the row.
            IHashObject values = BaseInfoSql.ToParams(detail);
            values["BillNo"] = bill.BillNo;
            values["BillTypeID"] = bill.BillType;
            values["RowNo"] = rowNo;
            values["DetailType"] = detailType;
            DataTable table = Db.ExecuteProcedure("UP_PD_SaveAssemblyDetail", values);
            // DID is read from the first cell of the first row. If there is no row, or the cell is
            // DBNull, the detail keeps the DID it already had.
            if (table.Rows.Count > 0 && !(table.Rows[0][0] is DBNull))
            {
                detail.DID = Convert.ToInt64(table.Rows[0][0]);
            }
        }
    }
}
